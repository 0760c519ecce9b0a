/*
 * Defines a non-functional elevator as a static prefab drawn from a region of the prefab sprite
 * sheet. The constructor hands the tile grid to the base class, then sets the texture region,
 * density and codex text; both Draw overloads render that same region in white.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_DeactivatedElevator : SpriteStaticPrefab
    {
        public SP_DeactivatedElevator() : base("Deactivated Elevator", _tileData, StaticPrefabType.DEACTIVATED_ELEVATOR, "SpriteSheets/prefabSpriteSheet")
        {
            _cutOutBounds = true;
            // Source rectangle on the sheet that both Draw overloads use.
            _currentBounds = ContentHandler.GetPrefabTextureBounds("elevator_tech_256");
            _density = 64;
            Description = "This is a non-functional elevator.";
            CodexCategory = "Human Technology";
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // Draws at the prefab's own Position under the camera transform, with the base class's
            // scissor rasterizer state applied.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, transformMatrix: transformMatrix, rasterizerState: _scissorRasterizerState);

            spriteBatch.Draw(_texture, Position, _currentBounds, Color.White);

            spriteBatch.End();
        }

        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            // Draws at caller-given coordinates instead, without the scissor rasterizer state.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, transformMatrix: transformMatrix);

            spriteBatch.Draw(_texture, new Vector2(screenX, screenY), _currentBounds, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Static grid passed to the base constructor: one row of eight cells, all holding the same
        /// value.
        /// </summary>
        private static int[,] _tileData = {
                { 999, 999, 999, 999, 999,
                  999, 999, 999
                } };
    }
}
