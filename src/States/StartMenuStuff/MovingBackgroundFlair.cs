/*
 * A decorative sprite drifts and spins across the start menu background. Update advances its
 * position and rotation by elapsed time, and Draw renders the current state. Once the position
 * fails a bounds check centred on the screen, Update sets a public dead flag that the owner can
 * poll to drop the instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Utils;
namespace SignsOfLife.States.StartMenuStuff {
    class MovingBackgroundFlair {
        Texture2D _texture;
        Rectangle _spriteBounds;
        Vector2 _position;
        float _rotation;
        Vector2 _velocity;
        float _rotationSpeedRadPerSecond;
        float _scale;

        /// <summary>
        /// Only Update ever sets this, and it never clears it again.
        /// </summary>
        public bool _isDead = false;

        public MovingBackgroundFlair(Texture2D texture, Rectangle spriteBounds, Vector2 position, Vector2 velocity, float rotation, float rotationSpeedRatPerSecond, float scale) {
            _texture = texture;
            _spriteBounds = spriteBounds;
            _position = position;
            _velocity = velocity;
            _rotation = rotation;
            _rotationSpeedRadPerSecond = rotationSpeedRatPerSecond;
            _scale = scale;
        }

        public void SetTexture(Texture2D texture) {
            _texture = texture;
        }

        public void Update(GameTime gameTime) {
            // Elapsed milliseconds divided by 1000 turns per-second speeds into per-frame steps.
            // For example, a velocity of 60 on X over a 16 ms frame adds 0.96 to X.
            _position += _velocity * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000); 
            _rotation += (float)(_rotationSpeedRadPerSecond * (gameTime.ElapsedGameTime.TotalMilliseconds / 1000));
            // The check is centred on the screen middle and uses SCREEN_WIDTH + 200 as its size
            // argument, so a flair is flagged only after drifting beyond that margin.
            if (!GeomUtils.isWithin(_position.X, _position.Y, SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2, SpaceGame.SCREEN_WIDTH + 200)) {
                _isDead = true;
            }
        }

        public void Draw(SpriteBatch spriteBatch) {
            // The origin is half the source rectangle's size, so rotation and scale pivot on the
            // sprite's centre.
            spriteBatch.Draw(
                _texture,
                _position, 
                _spriteBounds,
                Color.White,
                _rotation, 
                new Vector2(_spriteBounds.Width /2 , _spriteBounds.Height / 2),
                _scale, 
                SpriteEffects.None, 
                0f
            );
        }
    }
}
