/*
 * Draws one piece of parallax debris with a strip of grass along its bottom. Both are placed
 * relative to a parent's screen position, and each is randomly mirrored once when created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SignsOfLife.Utils;
using SignsOfLife.Maps;

namespace SignsOfLife.Background.ParallaxNew
{
    class ParallaxBackgroundDebris
    {
        private Texture2D _texture;
        private Texture2D _grassTexture;
        private Rectangle _spriteBounds;
        private Rectangle _grassSpriteBounds;
        private Vector2 _localPosition;
        private Vector2 _grassLocalPosition;
        private float _scale;
        private float _grassScale;
        private SpriteEffects _spriteEffects;
        private SpriteEffects _grassSpriteEffects;

        public ParallaxBackgroundDebris(Texture2D texture, Rectangle spriteBounds, Texture2D grassTexture, Rectangle grassSpriteBounds, Vector2 localPosition, float scale)
        {
            _texture = texture;
            _spriteBounds = spriteBounds;
            _grassTexture = grassTexture;
            _grassSpriteBounds = grassSpriteBounds;
            _localPosition = localPosition;
            _scale = scale;

            // The two flips are rolled independently, each with even odds.
            if (MathUtils.random.NextDouble() < 0.5)
            {
                _spriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                _spriteEffects = SpriteEffects.None;
            }
            if (MathUtils.random.NextDouble() < 0.5)
            {
                _grassSpriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                _grassSpriteEffects = SpriteEffects.None;
            }

            // The grass is stretched to the debris' drawn width and set near its bottom edge,
            // raised by 1/2.5 of its own drawn height. For example, debris 40x30 at scale 2 with
            // grass 20x10 gives grassScale 4 and grass 40 tall, placed 60 - 16 = 44 px below the
            // debris top.
            _grassScale = (_spriteBounds.Width * _scale) / _grassSpriteBounds.Width;
            _grassLocalPosition = new Vector2(_localPosition.X, _localPosition.Y + (_spriteBounds.Height * _scale) - (_grassSpriteBounds.Height * _grassScale) / 2.5f);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 parentScreenPosition, Color tintColor)
        {
            // Culls only horizontally, using the debris' drawn width, which the grass shares.
            // Nothing is culled vertically.
            if (parentScreenPosition.X + _localPosition.X > SpaceGame.SCREEN_WIDTH)
            {
                return;
            }
            else if (parentScreenPosition.X + _localPosition.X + _spriteBounds.Width * _scale < 0)
            {
                return;
            }

            spriteBatch.Draw(_texture, parentScreenPosition + _localPosition, _spriteBounds, tintColor, 0, Vector2.Zero, _scale, _spriteEffects, 0);
            spriteBatch.Draw(_grassTexture, parentScreenPosition + _grassLocalPosition, _grassSpriteBounds, tintColor, 0, Vector2.Zero, _grassScale, _grassSpriteEffects, 0);
        }
    }
}
