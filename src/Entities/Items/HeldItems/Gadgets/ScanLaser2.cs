/*
 * Sweeps an angle back and forth around a pointing angle. Each Update moves the offset by elapsed
 * seconds, which is one radian per second, and reverses direction once the offset passes half the
 * spread. It then sets AngleRad to pointAngle plus the offset.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    class ScanLaser2
    {
        /// <summary>
        /// Starts at zero, so the first sweep begins centered on the pointing angle.
        /// </summary>
        public double AngleRadOffset = 0;
        public double AngleRad;
        public Vector2 EndPoint = Vector2.Zero;
        /// <summary>
        /// The angle given here is overwritten by the first Update.
        /// </summary>
        public ScanLaser2(double angleRad, bool clockwise)
        {
            AngleRad = angleRad;
            Clockwise = clockwise;
        }
        public bool Clockwise = true;
        public void Update(GameTime gameTime, double pointAngle, double spread)
        {
            if (Clockwise)
            {
                AngleRadOffset += gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0;
                // With spread 1.0 the direction flips once the offset exceeds 0.5. The offset can
                // overshoot by one frame's step before turning back.
                if (AngleRadOffset > spread / 2.0)
                {
                    Clockwise = false;
                }
            }
            else
            {
                AngleRadOffset -= gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0;
                if (AngleRadOffset < -spread / 2.0)
                {
                    Clockwise = true;
                }
            }
            double newRotation = pointAngle + AngleRadOffset;
            AngleRad = newRotation;
        }
    }
}
