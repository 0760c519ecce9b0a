/*
 * Tracks a scroll thumb that slides left and right inside a fixed rectangle and turns its position
 * into a fraction from 0 to 1 or a whole percentage, and back. Callers feed mouse positions to
 * Dragging, use the two hit tests to route clicks, and draw the thumb relative to the parent
 * window; only the thumb is drawn, not the track.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SignsOfLife.UI.Gumps
{
    internal class HorizontalScrollBar
    {
        private Rectangle _bounds;
        private Vector2 _scrollButtonPosition;
        private Texture2D _compiledTexture;
        private Rectangle _scrollButtonSpriteBounds;

        public HorizontalScrollBar(Rectangle bounds, string texturePath, string dictionaryPath, string scrollButtonSpriteName)
        {
            _bounds = bounds;
            _compiledTexture = ContentHandler.GetTexture(texturePath);
            _scrollButtonSpriteBounds = ContentHandler.GetCompiledRectangle(dictionaryPath, scrollButtonSpriteName);
            // The thumb starts at the left edge; its Y stays at the top of the bounds.
            _scrollButtonPosition = new Vector2(_bounds.X, _bounds.Y);
        }

        public void Dragging(Vector2 mouseLocalPosition)
        {
            // Centres the thumb on the mouse X, then clamps it inside the track. Bounds X 10,
            // width 100, thumb 20: mouse at 15 puts it at 10, mouse at 105 puts it at 90.
            _scrollButtonPosition.X = mouseLocalPosition.X - _scrollButtonSpriteBounds.Width / 2;
            if (_scrollButtonPosition.X < _bounds.X)
            {
                _scrollButtonPosition.X = _bounds.X;
            }
            if (_scrollButtonPosition.X + _scrollButtonSpriteBounds.Width > _bounds.X + _bounds.Width)
            {
                _scrollButtonPosition.X = _bounds.X + _bounds.Width - _scrollButtonSpriteBounds.Width;
            }
        }
        public bool IsAtPoint(float x, float y)
        {
            return Utils.GeomUtils.IsWithinBounds(new Vector2(x, y), _bounds, 0, 0);
        }
        public bool IsButtonAtPoint(float x, float y)
        {
            return Utils.GeomUtils.IsWithinBounds(new Vector2(x, y), new Rectangle((int)_scrollButtonPosition.X, (int)_scrollButtonPosition.Y, _scrollButtonSpriteBounds.Width, _scrollButtonSpriteBounds.Height), 0, 0);
        }
        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            spriteBatch.Draw(_compiledTexture, parentPosition + _scrollButtonPosition, _scrollButtonSpriteBounds, Color.White);
        }
        public float GetScrollPercent()
        {
            // Travel range is the track width minus the thumb width. With the example above, a
            // thumb at 50 gives 40 / 80 = 0.5; the result is clamped to 0..1.
            float scrollPercent = ((_scrollButtonPosition.X - _bounds.X) / (_bounds.Width - _scrollButtonSpriteBounds.Width));
            if (scrollPercent < 0) scrollPercent = 0;
            if (scrollPercent > 1) scrollPercent = 1;
            return scrollPercent;
        }
        public int GetScrollInt()
        {
            // Rounds to a whole percentage from 0 to 100, so 0.504 becomes 50.
            return (int)Math.Round(GetScrollPercent() * 100);
        }
        public void SetScrollPercent(float scrollPercent)
        {
            // Inverse of GetScrollPercent, truncated to a whole pixel; the value is not clamped
            // here, so pass a fraction from 0 to 1.
            _scrollButtonPosition.X = (int)(_bounds.X + (_bounds.Width - _scrollButtonSpriteBounds.Width) * scrollPercent);
        }
        public Rectangle GetBounds()
        {
            return _bounds;
        }
    }
}
