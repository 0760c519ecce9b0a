/*
 * Moves a cloud across the screen. Its height follows the target entity's depth relative to ground
 * level, scaled by the cloud's Distance, and it drifts left, wrapping to the other side and
 * sometimes dying as it leaves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SignsOfLife.Maps;
using SignsOfLife.Entities;
using SignsOfLife.Utils;
using SignsOfLife.Background.ParallaxItems;
using SignsOfLife.Generators.Terrain;

namespace SignsOfLife.Background
{
    class Cloud : ParallaxItem
    {
        public Cloud(float x, float y, Texture2D texture, Rectangle spriteBounds, float scale) : base(x, y, texture, spriteBounds, scale)
        {
            
        }

        public override void Update(GameTime gameTime, Map map, Entity targetEntity, float offsetY, bool removeExiting)
        {
            int groundLevel = map.GroundLevelTileY;
            float screenOffset = SpaceGame.SCREEN_HEIGHT / 2.5f;

            int addOffset = 32 * TG_NewEarth.TileOffset;

            // The entity's Y over the ground depth in pixels (32 per tile) gives a ratio scaled by
            // part of the screen height and by Distance. Clouds with a larger Distance therefore
            // shift further as the entity moves.
            float newY = (targetEntity.Y / ((groundLevel * 32) + addOffset)) * screenOffset * Distance;

            Y = newY + offsetY;

            // The drift factor runs from 1.0 at Distance 0 down to 0.2 at Distance 1, and Distance
            // 0.5 gives 0.6.
            X = X - ((float)gameTime.ElapsedGameTime.Milliseconds / 1000) * map.CloudSpeedPerSecond * ((1.0f - Distance) * 0.8f + 0.2f);

            // A cloud fully past either edge is marked dead 40% of the time when removeExiting is
            // set. It is still moved to just outside the opposite edge.
            if (X + (Width/2) * _scale < 0)
            {
                if (removeExiting && MathUtils.random.NextDouble() < 0.4)
                {
                    IsDead = true;
                }
                X = SpaceGame.SCREEN_WIDTH + (Width/2) * _scale;
            }
            if (X - (Width/2) * _scale > (SpaceGame.SCREEN_WIDTH))
            {
                if (removeExiting && MathUtils.random.NextDouble() < 0.4)
                {
                    IsDead = true;
                }
                X = 0 - (Width/2) * _scale;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Color tintColor)
        {
            Color newColor = Color.White;

            // A larger Distance fades the tint further toward transparent. The centered origin
            // makes X and Y the sprite's center.
            newColor = Color.Lerp(tintColor, Color.Transparent, Distance);

            if (!IsFlipped)
            {
                spriteBatch.Draw(_texture, new Vector2(X + _startingOffset.X, Y + _startingOffset.Y) - CameraHandler._screenShakeOffset, _spriteBounds, newColor, 0, new Vector2(Width / 2, Height / 2), _scale, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(_texture, new Vector2(X + _startingOffset.X, Y + _startingOffset.Y) - CameraHandler._screenShakeOffset, _spriteBounds, newColor, 0, new Vector2(Width / 2, Height / 2), _scale, SpriteEffects.FlipHorizontally, 0);
            }

        }
    }
}
