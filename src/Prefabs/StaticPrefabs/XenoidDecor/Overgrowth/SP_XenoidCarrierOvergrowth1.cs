/*
 * An overgrowth variant with a two-row, three-column footprint and six goo points. Draw centres
 * the sprite horizontally on the footprint, hangs it from the top edge, and flips only the image,
 * because both branches use the same anchor. The world goo positions are rebuilt on every draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_XenoidCarrierOvergrowth1 : SP_XenoidCarrierOvergrowth
    {
        /// <summary>
        /// A static array shared by all instances and passed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[2,3] 
        { 
            { 0, 0, 0 },
            { 0, 0, 0 },
        };

        public SP_XenoidCarrierOvergrowth1() : base("Overgrowth 1", "xenoid_carrier_overgrowth_var1", _tileData, StaticPrefabType.XENOID_CARRIER_OVERGROWTH_1)
        {
            // Pixel offsets measured from the top-left of the unflipped sprite rectangle.
            _gooOffsets = new List<Vector2>
            {
                new Vector2(7, 1),
                new Vector2(18, 11),
                new Vector2(36, 38),
                new Vector2(45, 55),
                new Vector2(58, 29),
                new Vector2(75, 2)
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
                // For a Width of 96 and a sprite 80 wide, the left edge lands at Position.X + 48 -
                // 40 = Position.X + 8 in either branch.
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

            // The top-left corner before _animationOffset. When flipped, X mirrors within the
            // sprite width, so with 80 as the width, (75,2) becomes (5,2).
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
            
            // This ends the batch that Draw began, leaving the SpriteBatch free for the next
            // caller.
            spriteBatch.End();
        }
    }
}
