/*
 * A fixed, flippable alien pillar drawn from one named region of the shared prefab sprite sheet,
 * with its tile footprint given by a static grid passed to the base class. The constructor picks
 * the texture region and sets the placement flags. The two Draw overloads draw the same region,
 * either at the world Position or at given screen coordinates. Each overload opens and closes its
 * own SpriteBatch, so no batch may already be open when it is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenostonePillarFull : SpriteStaticPrefab
    {
        /// <summary>
        /// _tileData is static, so its initializer has already run by the time the base constructor
        /// receives it.
        /// </summary>
        public SP_XenostonePillarFull() : base("Xenostone Pillar Full", _tileData, StaticPrefabType.XENOSTONE_PILLAR_FULL, spriteSheetLocation: "SpriteSheets/prefabSpriteSheet")
        {
            // Both Draw overloads use this rectangle as the source region, so it decides what the
            // pillar looks like.
            _currentBounds = ContentHandler.GetPrefabTextureBounds("xenostone_pillar0");
            _requiresFloor = true;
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
            // The world draw clips with the scissor rasterizer state and sorts back to front.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, _scissorRasterizerState, null, transformMatrix);
			if (Flipped)
			{
				// The rotation is 0, the origin is zero and the scale is 1, so the only change
				// from the plain draw is the horizontal mirror within the same rectangle.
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
            // This draw sorts front to back and passes no rasterizer state, so no scissor clipping
            // is applied.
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
        /// The grid is 10 rows by 5 columns and gives the prefab's tile footprint to the base
        /// class.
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
                {997, 999, 999, 999, 996},
                {999, 999, 999, 999, 999}
            };
    }
}
