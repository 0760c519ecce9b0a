/*
 * Holds only a public hit rectangle for a scroll button.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.UI
{
    class ScrollButton
    {
        public Rectangle _bounds;

        public ScrollButton(Rectangle bounds)
        {
            _bounds = bounds;
        }
    }
}
