/*
 * An overgrowth variant with a one-row, three-column footprint and two goo points. Draw centres
 * the sprite horizontally and aligns its bottom with the footprint's bottom. Both branches use the
 * same anchor, so flipping mirrors only the image. The goo points are converted to world positions
 * in _globalGooOffsets on every draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_XenoidCarrierOvergrowth5 : SP_XenoidCarrierOvergrowth
    {
        /// <summary>
        /// A single row of three entries, shared statically and given to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[1,3] 
        { 
            { 0, 0, 0 },
        };

        public SP_XenoidCarrierOvergrowth5() : base("Overgrowth 5", "xenoid_carrier_overgrowth_var5", _tileData, StaticPrefabType.XENOID_CARRIER_OVERGROWTH_5)
        {
            // Pixel offsets from the top-left of the unflipped sprite rectangle.
            _gooOffsets = new List<Vector2>
            {
                new Vector2(7, 32),
                new Vector2(103, 32),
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
                // The anchor is the middle of the footprint's bottom edge. With a Height of 32 and
                // a sprite 40 tall, the top lands at Position.Y - 8.
                position = Position + new Vector2(Width/2, Height);
                origin = new Vector2(_currentBounds.Width/2, _currentBounds.Height);
                spriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                position = Position + new Vector2(Width / 2, Height);
                origin = new Vector2(_currentBounds.Width/2, _currentBounds.Height);
                spriteEffects = SpriteEffects.None;
            }

            spriteBatch.Draw(_texture, position + new Vector2(_animationOffset.X, _animationOffset.Y), _currentBounds, Color.White, 0, origin, 1, spriteEffects, 0);

            _globalGooOffsets.Clear();

            // The top-left corner before _animationOffset. Mirroring uses the width minus X, so
            // with a sprite 110 wide, (7,32) becomes (103,32) and (103,32) becomes (7,32).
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
            
            // Ends the batch that Draw began.
            spriteBatch.End();
        }
    }
}
