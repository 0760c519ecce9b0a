/*
 * Stores the mutable state of one scan beam: its rotation, the tile points it hit, whether it hit
 * something solid, and its end position. Callers read and write these values directly. Update and
 * the RotationRad setter both overwrite the rotation with a value supplied by the caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class ScanLaser
    {
        double _curRotationRad;
        double _rotateSpeedRadPerSecond;
        bool _clockwise = true;
        /// <summary>
        /// Starts empty. The setter swaps in the caller's list by reference, so later changes to
        /// that list show up here.
        /// </summary>
        List<IntPoint> _hitPoints = new List<IntPoint>();
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        bool _hitSolid;
        public Vector2 EndPosition;
        public ScanLaser(double startingRotationRad, double rotateSpeedRadPerSecond, bool clockWise)
        {
            _curRotationRad = startingRotationRad;
            _rotateSpeedRadPerSecond = rotateSpeedRadPerSecond;
            _clockwise = clockWise;
        }

        /// <summary>
        /// Ignores gameTime and replaces the rotation outright, with the same effect as the
        /// RotationRad setter.
        /// </summary>
        public void Update(GameTime gameTime, double newRotation)
        {
            _curRotationRad = newRotation;
        }

        public double RotationRad
        {
            get
            {
                return _curRotationRad;
            }

            set
            {
                _curRotationRad = value;
            }
        }

        public List<IntPoint> HitPoints
        {
            get
            {
                return _hitPoints;
            }

            set
            {
                _hitPoints = value;
            }
        }

        public bool HitSolid
        {
            get
            {
                return _hitSolid;
            }

            set
            {
                _hitSolid = value;
            }
        }
    }
}
