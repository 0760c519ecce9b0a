/*
 * Draws a static flora sprite at half scale, and Update does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife.Background
{
    class TreeLineFlora
    {
        private Texture2D _texture;
        private Vector2 _position;

        public TreeLineFlora(Texture2D texture, Vector2 position)
        {
            _texture = texture;
            _position = position;
        }

        public void Update(GameTime gameTime)
        {

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The origin at the texture's center makes _position the sprite's center. For example,
            // a texture 100 px wide spans 25 px on each side at scale 0.5.
            spriteBatch.Draw(_texture, _position, _texture.Bounds, Color.White, 0f, new Vector2(_texture.Width/2, _texture.Height/2), 0.5f, SpriteEffects.None, 0);
        }
    }
}
