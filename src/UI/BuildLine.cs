/*
 * Draws a HUD line that fades from cyan to transparent over 250 ms of game time. Update adds each
 * frame's elapsed milliseconds and sets IsDead once the total passes the lifetime. Draw tints the
 * sprite region by the elapsed fraction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.UI
{
    class BuildLine
    {
        private Rectangle _spriteBounds;
        private Vector2 _position;
        private int _width;
        private float _curTime;
        
        public bool IsDead;
        
        private static Color _startColor = Color.Cyan;
        private static Color _endColor = Color.Transparent;
        private static float _lifeTime = 250f;
        
        public BuildLine(Rectangle spriteBounds, Vector2 screenPosition, int width)
        {
            this._spriteBounds = spriteBounds;
            this._position = screenPosition;
            this._width = width;
        }

        public void Update(GameTime gameTime)
        {
            this._curTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if((double)this._curTime > (double)_lifeTime)
            {
                this.IsDead = true;
            }
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D hudTexture)
        {
            // Tint fraction is _curTime / _lifeTime, so 125 ms gives halfway. The scale multiplies
            // the source region's size by _width horizontally and 2 vertically.
            spriteBatch.Draw
            (
                hudTexture,
                this._position,
                this._spriteBounds,
                Color.Lerp(_startColor, _endColor, this._curTime / _lifeTime),
                0.0f,
                Vector2.Zero,
                new Vector2(this._width, 2f),
                SpriteEffects.None,
                0.0f
            );
        }
    }
}
