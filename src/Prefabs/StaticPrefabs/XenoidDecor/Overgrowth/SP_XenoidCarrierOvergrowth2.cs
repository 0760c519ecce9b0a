/*
 * An overgrowth variant with a two-by-two footprint and two goo points. Draw centres the sprite
 * horizontally and aligns its top with the footprint's top, whether or not it is flipped, and only
 * the texture is mirrored. After drawing, the goo points are turned into world positions and
 * stored in _globalGooOffsets for the rest of the frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_XenoidCarrierOvergrowth2 : SP_XenoidCarrierOvergrowth
    {
        /// <summary>
        /// A square footprint array, shared statically and handed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[2,2] 
        { 
            { 0, 0 },
            { 0, 0 },
        };

        public SP_XenoidCarrierOvergrowth2() : base("Overgrowth 2", "xenoid_carrier_overgrowth_var2", _tileData, StaticPrefabType.XENOID_CARRIER_OVERGROWTH_2)
        {
            // Offsets in pixels from the sprite's unflipped top-left corner.
            _gooOffsets = new List<Vector2>
            {
                new Vector2(6, 22),
                new Vector2(40, 68)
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
                // Centring leaves equal overhang on both sides, so flipping does not move the
                // sprite. With a Width of 64 and a sprite 70 wide, it overhangs 3 pixels each
                // side.
                position = Position + new Vector2(Width/2, 0);
                origin = new Vector2(_currentBounds.Width / 2, 0);
                spriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                position = Position + new Vector2(Width / 2, 0);
                origin = new Vector2(_currentBounds.Width / 2, 0);
                spriteEffects = SpriteEffects.None;
            }

            spriteBatch.Draw(_texture, position + new Vector2(_animationOffset.X, _animationOffset.Y), _currentBounds, Color.White, 0, origin, 1, spriteEffects, 0);

            _globalGooOffsets.Clear();

            // The sprite's top-left corner, not counting _animationOffset. A flipped point's X
            // becomes the width minus X, so with 70 as the width, (6,22) becomes (64,22).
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
