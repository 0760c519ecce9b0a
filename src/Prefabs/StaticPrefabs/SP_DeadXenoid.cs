/*
 * Hangs a fossil sprite from the ceiling that starts crumbling once the player's center comes
 * within 100 units of its own. From then on, Update grows a mask from the top of the sprite
 * downward and emits a crumble particle effect at the mask edge each frame. When the mask covers
 * the full sprite height, Update marks the prefab dead. The world Draw clips the sprite with a
 * scissor rectangle so only the part below the mask shows. The bestiary view and the
 * screen-coordinate Draw overload show the whole sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// A fossilized creature that crumbles away when the player comes near.
    /// </summary>
    internal class SP_DeadXenoid : SpriteStaticPrefab
    {
        #region Members

        /// <summary>
        /// Latched on the first frame the player is near and never cleared here, so the crumble
        /// continues even if the player walks away.
        /// </summary>
        bool _dying = false;
        /// <summary>
        /// Number of pixel rows hidden from the top of the sprite, rising from 0 and clamped at
        /// _currentBounds.Height.
        /// </summary>
        protected float _maskHeight;

        /// <summary>
        /// Reserved once per instance so that every frame's TriggerManagedPersistent call passes
        /// the same ID.
        /// </summary>
        int _removeParticleID;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SP_DeadXenoid class.
        /// </summary>
        public SP_DeadXenoid()
            : base("Dead Xenoid", _tileData, StaticPrefabType.DEAD_XENOID, "SpriteSheets/prefabSpriteSheet")
        {
            _cutOutBounds = true;
            // This source rectangle drives the draw size, the anchoring and how long the crumble
            // lasts.
            _currentBounds = ContentHandler.GetPrefabTextureBounds("asteroid_altar_xenoid_corpse");
            _requiresFloor = false;
            _attachedToCeiling = true;
            ReceivesMeleeCollisions = true;

            CanBeShot = true;
            BouncesWhenHit = true;
            CanFlip = true;
            _density = 256;
            ShowTooltip = false;
            _removeParticleID = SignsOfLife.Particles.ParticleHandler.GetNextParticleID();
            Description = "This seems to be some kind of fossilized creature.";
            CodexCategory = "Strange Creature";
        }
        #endregion

        #region Methods
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!_dying && SignsOfLife.Utils.GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, GlobalCenter, 100))
            {
                _dying = true;
            }
            if (_dying)
            {
                // Grows by 15 pixels per second of game time. At about 16.7 ms per frame it adds
                // 0.25, so a 60-pixel-tall sprite takes 4 seconds to vanish.
                _maskHeight += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 15.0f;
                // Clamping keeps the clip rectangle's height from going negative in Draw.
                if (_maskHeight > _currentBounds.Height)
                {
                    _maskHeight = _currentBounds.Height;
                    _isDead = true;
                }

                // The effect sits at the sprite's horizontal center, on the current crumble line
                // (sprite top plus _maskHeight).
                Vector2 pos = new Vector2(Position.X + Width / 2, Position.Y + Height - _currentBounds.Height + _maskHeight);
                SignsOfLife.Particles.ParticleHandler.TriggerManagedPersistent(_removeParticleID, "ParticleEffects/xenoid_death_crumble_mockup", pos, SignsOfLife.Particles.ParticleDepth.OVER_LIGHTING);
            }
        }
        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // The sprite is centered horizontally and bottom-aligned to the entity's bounds, so
            // any extra sheet height extends upward.
            Vector2 pos = new Vector2(Position.X + Width / 2 - _currentBounds.Width / 2, Position.Y + Height - _currentBounds.Height);
            // In the bestiary the full, unmasked sprite is shown, whatever the crumble progress.
            if (SpaceGame._hud._bestiary.GetDisplayingStructure() == this)
            {
                spriteBatch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, transformMatrix);
                spriteBatch.Draw(_texture, pos, _currentBounds, Color.White);
                spriteBatch.End();
            }
            else
            {
                // store original scissor rectangle
                Rectangle scissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;
                // The rows above the crumble line are removed from the clip area, so the sprite
                // disappears top-down.
                var rawRect = new Rectangle((int)pos.X, (int)pos.Y, _currentBounds.Width, _currentBounds.Height);
                rawRect.Y += (int)_maskHeight;
                rawRect.Height -= (int)_maskHeight;
                var dest = SpaceGame.GetCamera().GetScreenIntersection(rawRect);
                // When the visible part is empty or off screen, nothing is drawn and the scissor
                // rectangle is left untouched.
                if (dest.Width > 0 && dest.Height > 0)
                {
                    spriteBatch.GraphicsDevice.ScissorRectangle = dest;
                    spriteBatch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, transformMatrix);
                    if (Flipped)
                        spriteBatch.Draw(_texture, pos, _currentBounds, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.FlipHorizontally, 0f);
                    else
                        spriteBatch.Draw(_texture, pos, _currentBounds, Color.White);
                    spriteBatch.End();
                    // restore scissor rectangle
                    spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
                }
            }
        }

        /// <summary>
        /// Draws the complete sprite at the given screen position, with no mask or scissor
        /// clipping.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            if (Flipped)
                spriteBatch.Draw(_texture, new Vector2(screenX + Width / 2 - _currentBounds.Width / 2, screenY + Height - _currentBounds.Height), _currentBounds, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.FlipHorizontally, 0f);
            else
                spriteBatch.Draw(_texture, new Vector2(screenX + Width / 2 - _currentBounds.Width / 2, screenY + Height - _currentBounds.Height), _currentBounds, Color.White);
            spriteBatch.End();
        }
        /// <summary>
        /// These overrides add nothing to the base, so _dying and _maskHeight are neither saved nor
        /// sent over the network.
        /// </summary>
        public override void WriteXMLAttributes(System.Xml.XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
        }
        public override void ReadXMLAttributes(System.Xml.Linq.XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
        }
        /// <summary>
        /// Empty, so damage from this call has no effect on this prefab.
        /// </summary>
        public override void Damage(Entities.DynamicEntity entityDamager, Vector2 position, int pickPower)
        {
        }
        public override void NetworkSerialize(System.IO.BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
        }
        public override void NetworkDeserializeProperties(System.IO.BinaryReader binReader)
        {
            base.NetworkDeserializeProperties(binReader);
        }
        #endregion

        /// <summary>
        /// A 2 by 2 array passed to the base constructor as tile data and shared by all instances.
        /// </summary>
        static int[,] _tileData = new int[2, 2];
    }
}
