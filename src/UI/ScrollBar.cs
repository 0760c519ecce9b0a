/*
 * Maps a scroll fraction to the vertical position of a drag handle and back again. Update takes a
 * fraction from the owner and places the handle between the top of the scroll bounds and the
 * lowest spot where the whole handle still fits. Drag does the reverse: it clamps the
 * pointer-derived position and recomputes the fraction. MouseDown starts a drag only when the
 * press lands on the handle, and MouseUp ends it. All coordinates are local to the owning panel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.UI
{
    class ScrollBar
    {
        Rectangle _bounds;
        Vector2 _mouseOffset = new Vector2(0, 0);

        Rectangle _scrollBounds;

        ScrollDragButton _scrollDragButton;

        float _scrollPercent;

        int _scrollDragButtonMin;
        int _scrollDragButtonMax;

        bool _dragging;

        /// <summary>
        /// Bounds is the clickable area reported to the owner; scrollBounds is the track the handle
        /// travels in, and the handle starts at its top-left corner.
        /// </summary>
        public ScrollBar(Rectangle bounds, Rectangle scrollBounds, bool big, bool xeno = false)
        {
            _bounds = bounds;
            _scrollDragButton = new ScrollDragButton(big, xeno);

            _scrollBounds = scrollBounds;
            _scrollDragButton.LocalX = scrollBounds.X;
            _scrollDragButton.LocalY = scrollBounds.Y;

            _scrollDragButtonMin = scrollBounds.Y;

            // This is the lowest handle top that keeps the whole handle inside the track. For
            // example, a track at Y 10 with height 100 and a handle 20 high gives a range of 10 to
            // 90.
            _scrollDragButtonMax = (scrollBounds.Y + scrollBounds.Height) - _scrollDragButton.Height;
        }

        public void Update(float scrollPercent)
        {
            ScrollPercent = scrollPercent;

            // The fraction is not clamped here. With a range of 10 to 90, a fraction of 0.5 gives
            // a distance of 40 and puts the handle at 50, while a value above 1 would push it
            // below the track.
            var distance = ((_scrollDragButtonMax - _scrollDragButtonMin) * scrollPercent);

            _scrollDragButton.LocalY = distance + _scrollDragButtonMin;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            _scrollDragButton.Draw(spriteBatch, parentPosition);
        }

        public void MouseDown(float localX, float localY)
        {
            if (Utils.GeomUtils.IsWithinBounds(localX, localY, new Rectangle((int)_scrollDragButton.LocalX, (int)_scrollDragButton.LocalY, _scrollDragButton.Width, _scrollDragButton.Height)))
            {
                // Storing where on the handle the press landed keeps that point under the pointer
                // during Drag, so the handle does not jump.
                _mouseOffset = new Vector2(localX - _scrollDragButton.LocalX, localY - _scrollDragButton.LocalY);

                _dragging = true;
            }
        }

        public void MouseUp()
        {
            _dragging = false;
        }

        public void Drag(float localX, float localY)
        {
            // Only the vertical coordinate is used, so the handle stays in its column whatever the
            // pointer's X.
            var yPos = localY - _mouseOffset.Y;

            if (yPos < _scrollDragButtonMin)
            {
                yPos = _scrollDragButtonMin;
            }

            if (yPos > _scrollDragButtonMax)
            {
                yPos = _scrollDragButtonMax;
            }

            _scrollDragButton.LocalY = yPos;

            // With a range of 10 to 90, a pointer at 60 and an offset of 5 give yPos 55 and a
            // fraction of 45/80 = 0.5625.
            _scrollPercent = (yPos - _scrollDragButtonMin) / (float)(_scrollDragButtonMax - _scrollDragButtonMin);
        }

        public int X { get { return _bounds.X; } set { _bounds.X = value; } }
        public int Y { get { return _bounds.Y; } set { _bounds.Y = value; } }
        public int Width { get { return _bounds.Width; } set { _bounds.Width = value; } }
        public int Height { get { return _bounds.Height; } set { _bounds.Height = value; } }
        public float ScrollPercent { get { return _scrollPercent; } set { _scrollPercent = value; } }
        public Rectangle Bounds { get { return _bounds; } set { _bounds = value; } }

        public bool Dragging { get { return _dragging; } set { _dragging = value; } }
        public Vector2 MouseOffset { get { return _mouseOffset; } set { _mouseOffset = value; } }
    }
}
