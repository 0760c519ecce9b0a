/*
 * An overgrowth variant with a two-row, one-column footprint and three goo points. Draw centres
 * the sprite vertically on the footprint and aligns it with the left edge, or with the right edge
 * when flipped. Each Draw refills _globalGooOffsets from _gooOffsets, so those world positions
 * reflect the most recent draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_XenoidCarrierOvergrowth0 : SP_XenoidCarrierOvergrowth
    {
        private static int[,] _tileData = new int[2,1] 
        { 
            { 0 },
            { 0 },
        };

        public SP_XenoidCarrierOvergrowth0() : base("Overgrowth 0", "xenoid_carrier_overgrowth_var0", _tileData, StaticPrefabType.XENOID_CARRIER_OVERGROWTH_0)
        {
            // Pixel offsets from the top-left of the unflipped sprite rectangle.
            _gooOffsets = new List<Vector2>
            {
                new Vector2(13, 4),
                new Vector2(22, 45),
                new Vector2(4, 70)
            };
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, StaticPrefab._scissorRasterizerState, null, transformMatrix);

            Vector2 position;
            var origin = Vector2.Zero;
            var spriteEffects = SpriteEffects.None;

            if (Flipped)
            {
                // Flipped, the sprite's right edge meets the footprint's right edge. With a Width
                // of 32 and a sprite 40 wide, its left edge lands at Position.X - 8.
                position = Position + new Vector2(Width, Height/2);
                origin = new Vector2(_currentBounds.Width, _currentBounds.Height / 2);
                spriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                position = Position + new Vector2(0, Height / 2);
                origin = new Vector2(0, _currentBounds.Height / 2);
                spriteEffects = SpriteEffects.None;
            }

            spriteBatch.Draw(_texture, position + new Vector2(_animationOffset.X, _animationOffset.Y), _currentBounds, Color.White, 0, origin, 1, spriteEffects, 0);

            _globalGooOffsets.Clear();

            // This is the sprite's top-left corner before _animationOffset. Flipping mirrors each
            // X within the sprite width, so in a sprite 30 wide, (13,4) becomes (17,4).
            var localGooOffsetPos = position - origin;
            foreach (var gooPos in _gooOffsets)
            {
                if (Flipped)
                {
                    _globalGooOffsets.Add(localGooOffsetPos + new Vector2(_currentBounds.Width - gooPos.X, gooPos.Y));
                }
                else
                {
                    _globalGooOffsets.Add(localGooOffsetPos + gooPos);
                }
            }
            
            // Draw begins and ends its own batch, so the SpriteBatch must not already be begun
            // when this is called.
            spriteBatch.End();
        }
    }
}
