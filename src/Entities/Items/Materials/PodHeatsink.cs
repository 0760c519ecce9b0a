/*
 * An escape pod heatsink item that can be made to glow hot. Heat starts a countdown, and
 * HandleHeat runs from both the world and the inventory update paths. While time remains it keeps
 * the hot overlay fully opaque, then it fades the overlay out. The two container draw overrides
 * lay the hot sprite over the normal one at the current opacity, while DrawInWorld adds nothing to
 * the base drawing.
 */
using SignsOfLife.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items.Materials
{
    class PodHeatsink : InventoryItem
    {
        Rectangle _hotBounds;
        /// <summary>
        /// Countdown set by Heat, clamped to zero once it runs out.
        /// </summary>
        double _hotTimeRemainingMS;
        /// <summary>
        /// Opacity of the hot overlay, from 0 to 1.
        /// </summary>
        float _hotAlpha;

        public PodHeatsink()
            : base(0, 0, ContentHandler.GetItemTextureBounds("hephaestus_pod_heatsink"))
        {
            Name = "Escape Pod Heatsink";
            NewInventoryItemType = InventoryItemType.POD_HEATSINK;

            CanDelete = false;

            _hotBounds = ContentHandler.GetItemTextureBounds("hephaestus_pod_heatsink_hot");
        }

        /// <summary>
        /// Replaces any remaining heat time instead of adding to it. For example, Heat(3000) keeps
        /// the glow at full strength for three seconds of updates.
        /// </summary>
        public void Heat(double timeMS)
        {
            _hotTimeRemainingMS = timeMS;
        }

        public override void Update(GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            base.Update(gameTime, map);

            HandleHeat(gameTime);
        }

        public override void UpdateInInventory(GameTime gameTime)
        {
            base.UpdateInInventory(gameTime);

            HandleHeat(gameTime);
        }

        void HandleHeat(GameTime gameTime)
        {
            _hotTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;

            if (_hotTimeRemainingMS <= 0)
            {
                _hotTimeRemainingMS = 0;

                // Loses a quarter of the elapsed seconds each frame, so the glow fades from 1 to 0
                // over four seconds. A 16 ms frame removes 0.004.
                _hotAlpha -= ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f) / 4;

                if (_hotAlpha <= 0)
                {
                    _hotAlpha = 0;
                }
            }
            else
            {
                _hotAlpha = 1.0f;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint)
        {
            base.DrawInGridlessContainer(spriteBatch, container, tintColor, behindTint);

            if (_hotAlpha > 0)
            {
                SpriteEffects rotationEffect = SpriteEffects.None;
                if (IsFlipped)
                {
                    rotationEffect = SpriteEffects.FlipHorizontally;
                }

                // The hot overlay is drawn only when the stack holds exactly one item.
                if (this.Amount == 1)
                {
                    spriteBatch.Draw(ga, new Vector2(_localPosX * UI.UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                        _localPosY * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), _hotBounds, tintColor * _hotAlpha, 0f,
                        new Vector2(0, 0), UI.UIElement.UIELEMENT_SCALE_VECTOR * this.Scale, rotationEffect, 0);
                }
            }
        }

        

        public override void DrawInSimpleContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint, Rectangle localItemCellBounds)
        {
            base.DrawInSimpleContainer(spriteBatch, container, tintColor, behindTint, localItemCellBounds);

            if (_hotAlpha > 0)
            {
                SpriteEffects rotationEffect = SpriteEffects.None;
                if (IsFlipped)
                {
                    rotationEffect = SpriteEffects.FlipHorizontally;
                }

                // Fits the overlay inside a 40 by 40 cell using the smaller ratio and never
                // enlarges it. For example, an 80 by 20 item gives ratios 0.5 and 2, so the scale
                // is 0.5.
                float scaleFactor = 1;

                // Scale down accordingly
                float desiredWidth = 40f;
                float desiredHeight = 40f;
                float widthRatio = desiredWidth / this.Width;
                float heightRatio = desiredHeight / this.Height;
                if (widthRatio < heightRatio)
                {
                    scaleFactor = widthRatio;
                }
                else
                {
                    scaleFactor = heightRatio;
                }

                // Dont scale up
                if (scaleFactor > 1)
                {
                    scaleFactor = 1;
                }

                // Centres the scaled sprite in the cell, then converts UI units to screen space
                // with the UI scale and the container offset.
                spriteBatch.Draw(ga, new Vector2(((localItemCellBounds.X + (localItemCellBounds.Width / 2)) - (this.Width * scaleFactor) / 2) * UI.UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                    ((localItemCellBounds.Y + (localItemCellBounds.Height / 2)) - (this.Height * scaleFactor) / 2) * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), _hotBounds, tintColor * _hotAlpha, 0f,
                    new Vector2(0, 0), UI.UIElement.UIELEMENT_SCALE_VECTOR * scaleFactor, rotationEffect, 0);
            }
        }
    }
}
