/*
 * Holds a laser type together with a global position in two public, mutable fields.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities {
    class LaserTarget {
        public LaserType _laserType;
        public Vector2 _globalPos;

        public LaserTarget(LaserType laserType, Vector2 globalPos) {
            _laserType = laserType;
            _globalPos = globalPos;
        }
    }
}
