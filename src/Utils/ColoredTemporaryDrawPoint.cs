/*
 * Pairs a global position with a color in one object; the constructor fills in both public fields.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Utils
{
    class ColoredTemporaryDrawPoint
    {
        public Vector2 _globalPosition;
        public Color _color;

        public ColoredTemporaryDrawPoint(Vector2 globalPosition, Color color)
        {
            _globalPosition = globalPosition;
            _color = color;
        }
    }
}
