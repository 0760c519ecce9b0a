/*
 * An overgrowth variant with a two-by-two footprint and three goo points. Unflipped, the sprite is
 * aligned with the footprint's right edge; flipped, it is aligned with the left edge. Both
 * branches keep the top edge at Position.Y. Draw also refills _globalGooOffsets with world
 * positions for the latest frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    class SP_XenoidCarrierOvergrowth3 : SP_XenoidCarrierOvergrowth
    {
        /// <summary>
        /// The footprint array, static and shared, passed to the base constructor.
        /// </summary>
        private static int[,] _tileData = new int[2,2] 
        { 
            { 0, 0 },
            { 0, 0 },
        };

        public SP_XenoidCarrierOvergrowth3() : base("Overgrowth 3", "xenoid_carrier_overgrowth_var3", _tileData, StaticPrefabType.XENOID_CARRIER_OVERGROWTH_3)
        {
            // Measured in pixels from the top-left of the unflipped sprite rectangle.
            _gooOffsets = new List<Vector2>
            {
                new Vector2(19, 19),
                new Vector2(28, 73),
                new Vector2(59, 55)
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
                // Flipped, the sprite's top-left corner sits at Position.
                position = Position + new Vector2(0, 0);
                origin = new Vector2(0, 0);
                spriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                position = Position + new Vector2(Width, 0);
                // Unflipped, the right edge meets Position.X + Width. With a Width of 64 and a
                // sprite 72 wide, the left edge lands at Position.X - 8.
                origin = new Vector2(_currentBounds.Width, 0);
                spriteEffects = SpriteEffects.None;
            }

            spriteBatch.Draw(_texture, position + new Vector2(_animationOffset.X, _animationOffset.Y), _currentBounds, Color.White, 0, origin, 1, spriteEffects, 0);

            _globalGooOffsets.Clear();

            // The top-left corner before _animationOffset. Mirroring maps X to the width minus X,
            // so with 72 as the width, (59,55) becomes (13,55).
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
            
            // Closes the batch that was opened at the start of Draw.
            spriteBatch.End();
        }
    }
}
