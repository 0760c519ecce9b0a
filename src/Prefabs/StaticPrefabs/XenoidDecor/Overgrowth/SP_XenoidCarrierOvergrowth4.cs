/*
 * An overgrowth variant with a three-row, one-column footprint and three goo points. Draw centres
 * the sprite vertically. Unflipped, it is aligned with the footprint's right edge; flipped, it is
 * aligned with the left edge. Each call rebuilds _globalGooOffsets from _gooOffsets so the world
 * positions match the frame just drawn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_XenoidCarrierOvergrowth4 : SP_XenoidCarrierOvergrowth
    {
        /// <summary>
        /// Three rows of one entry each, static and passed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[3,1] 
        { 
            { 0 }, 
            { 0 },
            { 0 },
        };

        public SP_XenoidCarrierOvergrowth4() : base("Overgrowth 4", "xenoid_carrier_overgrowth_var4", _tileData, StaticPrefabType.XENOID_CARRIER_OVERGROWTH_4)
        {
            // Pixel positions relative to the unflipped sprite's top-left corner.
            _gooOffsets = new List<Vector2>
            {
                new Vector2(15, 33),
                new Vector2(21, 68),
                new Vector2(34, 65),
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
                // Flipped, the left edge is at Position.X and the vertical centre is at half the
                // footprint's height.
                position = Position + new Vector2(0, Height/2);
                origin = new Vector2(0, _currentBounds.Height/2);
                spriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                position = Position + new Vector2(Width, Height / 2);
                // Unflipped, the right edge meets Position.X + Width. With a Height of 96 and a
                // sprite 80 tall, the top lands at Position.Y + 48 - 40 = Position.Y + 8.
                origin = new Vector2(_currentBounds.Width, _currentBounds.Height/2);
                spriteEffects = SpriteEffects.None;
            }

            spriteBatch.Draw(_texture, position + new Vector2(_animationOffset.X, _animationOffset.Y), _currentBounds, Color.White, 0, origin, 1, spriteEffects, 0);

            _globalGooOffsets.Clear();

            // The top-left corner before _animationOffset. With a sprite 40 wide, the flipped
            // point (15,33) becomes (25,33).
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
