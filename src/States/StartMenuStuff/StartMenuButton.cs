/*
 * A start menu button holds its label, position and size, plus public glow, shrink, bounce and
 * availability fields. Hit testing combines the position with the width and height of the bounds.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.States.StartMenuStuff {
    class StartMenuButton {
        public string _label;
        public Vector2 _position;
        Rectangle _bounds;
        public Vector2 _labelBounds;

        public float _glowAlpha = 0f;

        public float _shrinkAmount = 6f;
        public bool _bounce = false;

        public bool _available = true;

        public StartMenuButton(string label, Vector2 labelBounds, Vector2 position, Rectangle bounds) {
            _label = label;
            _labelBounds = labelBounds;
            _position = position;
            _bounds = bounds;

        }

        /// <summary>
        /// Only the bounds' Width and Height are read, while its X and Y are ignored. The strict
        /// comparisons mean a point lying exactly on an edge does not count as a hit.
        /// </summary>
        public bool IsAtPoint(Vector2 screenPosition) {
            if (screenPosition.X > _position.X && screenPosition.X < _position.X + _bounds.Width && 
                screenPosition.Y > _position.Y && screenPosition.Y < _position.Y + _bounds.Height) {
                return true;
            }
            return false;
        }
    }
}
