/*
 * A ruined ceiling section of an alien pillar, drawn and placed like the full pillar but from its
 * own sprite-sheet region and tile grid. It does not require a floor. The two Draw overloads draw
 * the same region, either at the world Position with scissor clipping or at given screen
 * coordinates without it, and each opens and closes its own SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenostonePillarRuinedCeiling : SpriteStaticPrefab
    {
        public SP_XenostonePillarRuinedCeiling() : base("Xenostone Pillar Ruined Ceiling", _tileData, StaticPrefabType.XENOSTONE_PILLAR_RUINED_CEILING, spriteSheetLocation: "SpriteSheets/prefabSpriteSheet")
        {
            // This single rectangle is the source region for both draws.
            _currentBounds = ContentHandler.GetPrefabTextureBounds("xenostone_pillar_ruined_ceilingSection");
            _requiresFloor = false;
			CanFlip = true;
			_density = 512;
            CodexCategory = "Alien Architecture";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // Back-to-front sorting and the scissor rasterizer state are used only in the
            // world-position draw.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, _scissorRasterizerState, null, transformMatrix);
            if (Flipped)
			{
				// The origin is zero and the scale is 1, so flipping mirrors the region in place
				// without moving it.
				spriteBatch.Draw(_texture, new Vector2(Position.X, Position.Y), _currentBounds, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0);
			}
			else
			{
				spriteBatch.Draw(_texture, new Vector2(Position.X, Position.Y), _currentBounds, Color.White);
			}
            spriteBatch.End();
        }

        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            // No rasterizer state is given here, so this screen-space draw is not clipped.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
			if (Flipped)
			{
				spriteBatch.Draw(_texture, new Vector2(screenX, screenY), _currentBounds, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0);
			}
			else
			{
				spriteBatch.Draw(_texture, new Vector2(screenX, screenY), _currentBounds, Color.White);
			}
            spriteBatch.End();
        }

        /// <summary>
        /// The grid is 10 rows by 5 columns. Its first eight rows match the full pillar's grid, and
        /// its last two rows zero the two left-hand columns.
        /// </summary>
        private static int[,] _tileData = new int[,] {
                {999, 999, 999, 999, 999},
                {999, 999, 999, 999, 999},
                {0, 999, 999, 999, 0},
                {0, 999, 999, 999, 0},
                {0, 999, 999, 999, 0},
                {0, 999, 999, 999, 0},
                {0, 999, 999, 999, 0},
                {0, 999, 999, 999, 0},
                {0, 0, 999, 999, 0},
                {0, 0, 999, 999, 0}
            };
    }
}
