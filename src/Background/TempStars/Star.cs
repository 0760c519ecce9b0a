/*
 * Moves a star sprite by a fixed velocity on each update and draws it at its position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife.Background.TempStars
{
    class Star
    {
        private Texture2D _texture;
        private Vector2 _position;
        private float _scale;
        private Vector2 _velocity;

        private float _alpha = 1;

        public Star(Texture2D texture, Vector2 position, float scale, Vector2 velocity)
        {
            _texture = texture;
            _position = position;
            _scale = scale;
            _velocity = velocity;
        }

        public void Update()
        {
            // Velocity is applied per call, not per second, so the star's speed depends on how
            // often Update runs. Only the right edge wraps, by one screen width: on a screen 1280
            // wide, X 1290 becomes 10.
            _position += _velocity;
            if (_position.X > SpaceGame.SCREEN_WIDTH)
            {
                _position.X -= SpaceGame.SCREEN_WIDTH;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_texture, _position, _texture.Bounds, Color.White * _alpha, 0.0f, Vector2.Zero, _scale, SpriteEffects.None, 0);
        }
    }
}
