/*
 * Runs a placed hologram projector's two countdowns and its drawing. Using it in the world
 * switches it on or off through DoItemAction, which sets the active time; Disrupt sets the disrupt
 * time only while the figure shows, and Update counts both down by frame time. The figure is drawn
 * in two passes, first into the shared hologram render target and then additively to the screen,
 * and only the active time is sent over the network.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A hologram projector. Switched on where it lies, it projects a human figure above itself
    /// for ACTIVE_TIME_MS; creatures go for the figure, and a hit on it makes it flicker out for
    /// DISRUPT_TIME_MS. It cannot be picked up while projecting.
    /// </summary>
    class HologramDecoy : InventoryItem
    {
        const double ACTIVE_TIME_MS = 30000;
        const double DISRUPT_TIME_MS = 3000;
        const int FIGURE_WIDTH = 32;
        const int FIGURE_HEIGHT = 64;

        /// <summary>
        /// Positive while projecting, and also what blocks pickup; it can end slightly below zero,
        /// which every check treats as off.
        /// </summary>
        double _activeTimeRemaining;
        /// <summary>
        /// Positive while a hit has blanked the figure; the active countdown keeps running
        /// meanwhile.
        /// </summary>
        double _disruptTimeRemaining;
        Rectangle _figureBounds;
        /// <summary>
        /// Brightness factor between 0.5 and 1.0, set from a sine of total game time.
        /// </summary>
        float _flicker;

        public HologramDecoy() : base(0, 0, ContentHandler.GetItemTextureBounds("hologram_decoy"))
        {
            Name = "Hologram Decoy";
            Description = "Projects a convincing image of a person. Most creatures can't tell the difference.";
            Category = "gadgets";
            NewInventoryItemType = InventoryItemType.HOLOGRAM_DECOY;
            WorldCursorOverrideType = CursorType.USE;
            _figureBounds = ContentHandler.GetItemTextureBounds("hologram_decoy_figure");
        }

        public bool CanPickUp
        {
            get { return _activeTimeRemaining <= 0; }
        }

        public bool IsDrawingHologram()
        {
            return IsInWorld && _activeTimeRemaining > 0 && _disruptTimeRemaining <= 0;
        }

        Rectangle GetHologramRectangle()
        {
            // The figure stands on the item: centred on it horizontally, its bottom at the item's
            // top Y, 32 wide and 64 tall.
            return new Rectangle((int)(CurGlobalCenter.X - FIGURE_WIDTH / 2), (int)(Y - FIGURE_HEIGHT), FIGURE_WIDTH, FIGURE_HEIGHT);
        }

        public bool IsWithinBounds(Vector2 globalPosition)
        {
            return GetHologramRectangle().Contains((int)globalPosition.X, (int)globalPosition.Y);
        }

        public void Disrupt()
        {
            // A hit while off or already blanked does nothing, so repeated hits do not extend the
            // disruption.
            if (!IsDrawingHologram())
            {
                return;
            }
            _disruptTimeRemaining = DISRUPT_TIME_MS;
            AudioHandler.PlayPositionalSoundFX("hologram_disrupt", CurGlobalCenter);
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            if (!IsInWorld)
            {
                return;
            }
            // Toggles: an active projector gets CLOSE, an idle one OPEN; an item held in an
            // inventory does nothing.
            DoItemAction(_activeTimeRemaining > 0 ? ItemAction.CLOSE : ItemAction.OPEN, false, Vector2.Zero, 0, playerEntity);
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            if (itemAction == ItemAction.OPEN)
            {
                // Switching on always restarts the full 30 seconds and clears any disruption.
                _activeTimeRemaining = ACTIVE_TIME_MS;
                _disruptTimeRemaining = 0;
                AudioHandler.PlayPositionalSoundFX("hologram_on", CurGlobalCenter);
            }
            else if (itemAction == ItemAction.CLOSE)
            {
                _activeTimeRemaining = 0;
            }
            base.DoItemAction(itemAction, fromServer, additionalVector, additionalInt, fromPlayer);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            double elapsed = gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_activeTimeRemaining > 0)
            {
                _activeTimeRemaining -= elapsed;
            }
            if (_disruptTimeRemaining > 0)
            {
                _disruptTimeRemaining -= elapsed;
            }
            // The sine has a period of 2π × 60 ≈ 377 ms, so the figure pulses about two and a half
            // times a second.
            _flicker = 0.75f + 0.25f * (float)System.Math.Sin(gameTime.TotalGameTime.TotalMilliseconds / 60.0);
        }

        /// <summary>
        /// Renders the figure into the shared hologram target, in world space.
        /// </summary>
        public void DrawHologramToRenderTarget(SpriteBatch spriteBatch)
        {
            GraphicsDevice graphicsDevice = SpaceGame.GetGraphicsDevice();
            // The caller's render targets are saved and restored afterwards, so drawing here
            // leaves them bound as before.
            RenderTargetBinding[] previousTargets = graphicsDevice.GetRenderTargets();
            graphicsDevice.SetRenderTarget(Graphics.HologramRenderTarget);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, SpaceGame.GetCamera().get_transformation());
            DrawFigure(spriteBatch, Color.White);
            spriteBatch.End();
            graphicsDevice.SetRenderTargets(previousTargets);
        }

        /// <summary>
        /// Draws the projected figure tinted and flickering over the world.
        /// </summary>
        public void DrawHologramRenderTargetToScreen(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, null, null, null, SpaceGame.GetCamera().get_transformation());
            // Cyan at 60% scaled by the flicker: at a flicker of 0.5 the additive tint is 30%.
            DrawFigure(spriteBatch, Color.Cyan * 0.6f * _flicker);
            spriteBatch.End();
        }

        void DrawFigure(SpriteBatch spriteBatch, Color color)
        {
            if (InventoryTexture == null || _map == null)
            {
                return;
            }
            Rectangle hologramRectangle = GetHologramRectangle();
            // The map's loop offset for this entity shifts only X.
            float xOffset = _map.DetermineEntityLoopOffsetX(this);
            spriteBatch.Draw(InventoryTexture, new Rectangle(hologramRectangle.X + (int)xOffset, hologramRectangle.Y, hologramRectangle.Width, hologramRectangle.Height), _figureBounds, color);
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // Only the active time follows the base data, and NetworkDeserialize must read it back
            // at the same place.
            outmsg.Write(_activeTimeRemaining);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            _activeTimeRemaining = inmsg.ReadDouble();
        }
    }
}
