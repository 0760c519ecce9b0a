/*
 * An overgrowth variant with a one-row, three-column footprint and six goo points. Draw centres
 * the sprite horizontally and sets its bottom on the footprint's bottom edge, with the same anchor
 * in both branches, so only the texture is flipped. Each call rebuilds _globalGooOffsets with the
 * world positions of the goo points.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_XenoidCarrierOvergrowth6 : SP_XenoidCarrierOvergrowth
    {
        /// <summary>
        /// A static footprint array of one row and three columns, passed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[1,3] 
        { 
            { 0, 0, 0 },
        };

        public SP_XenoidCarrierOvergrowth6() : base("Overgrowth 6", "xenoid_carrier_overgrowth_var6", _tileData, StaticPrefabType.XENOID_CARRIER_OVERGROWTH_6)
        {
            // Pixel offsets measured from the unflipped sprite's top-left corner.
            _gooOffsets = new List<Vector2>
            {
                new Vector2(10, 30),
                new Vector2(32, 21),
                new Vector2(41, 12),
                new Vector2(66, 12),
                new Vector2(73, 27),
                new Vector2(84, 30),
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
                // The anchor is the middle of the footprint's bottom edge. With a Width of 96 and
                // a sprite 94 wide, the left edge lands at Position.X + 48 - 47 = Position.X + 1.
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

            // The top-left corner before _animationOffset. A flipped point's X becomes the width
            // minus X, so with a sprite 94 wide, (10,30) becomes (84,30).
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
            
            // Closes the batch opened at the top of Draw.
            spriteBatch.End();
        }
    }
}
