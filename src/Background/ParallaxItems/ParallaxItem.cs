/*
 * Subclasses move the item in Update, which receives the map, an entity to follow, a vertical
 * offset and a flag about removing exiting items; the base class only stores the sprite and draws
 * it. Draw places the sprite's centre at X, Y plus _startingOffset, so a subclass can shift the
 * drawn spot without moving X and Y.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Maps;

namespace SignsOfLife.Background.ParallaxItems
{
    /// <summary>
    /// A sprite of the sky layer drawn in screen space, centred on X, Y. Distance runs from 0
    /// (near) to 1 (far) and sets how strongly it follows the view.
    /// </summary>
    abstract class ParallaxItem
    {
        protected Texture2D _texture;
        protected Rectangle _spriteBounds;
        protected float _scale;
        /// <summary>
        /// Not assigned in this class, so it stays zero unless a subclass sets it.
        /// </summary>
        protected Vector2 _startingOffset;

        public ParallaxItem(float x, float y, Texture2D texture, Rectangle spriteBounds, float scale)
        {
            X = x;
            Y = y;
            _texture = texture;
            _spriteBounds = spriteBounds;
            _scale = scale;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public int Width
        {
            get { return _spriteBounds.Width; }
        }

        public int Height
        {
            get { return _spriteBounds.Height; }
        }

        public float Distance { get; set; }

        public bool IsFlipped { get; set; }

        public bool IsDead { get; set; }

        public abstract void Update(GameTime gameTime, Map map, Entity targetEntity, float offsetY, bool removeExiting);

        public virtual void Draw(SpriteBatch spriteBatch, Color tintColor)
        {
            // The origin is half the sprite-bounds size, so X, Y mark the centre; integer division
            // drops half a pixel on odd sizes, e.g. width 15 gives origin 7.
            spriteBatch.Draw(_texture, new Vector2(X + _startingOffset.X, Y + _startingOffset.Y), _spriteBounds, tintColor, 0, new Vector2(Width / 2, Height / 2), _scale,
                IsFlipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }
    }
}
