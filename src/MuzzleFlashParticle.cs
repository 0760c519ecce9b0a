/*
 * Sets up a stationary additive muzzle-flash particle that ignores gravity and fades its alpha
 * linearly from one to zero over its lifetime.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;

namespace SignsOfLife
{
    namespace Particles
    {
        internal class MuzzleFlashParticle : ManualParticle
        {
            public MuzzleFlashParticle(Vector2 position, float rotation, Vector2 scale, int lifeTime) : base(position, Vector2.Zero, "muzzle flash", lifeTime)
            {
                // A quarter turn, converted to radians, is subtracted from the given rotation.
                _rotation = rotation - (float)GeomUtils.DegreeToRadian(90.0);
                _doLerpAlpha = true;
                _startAlpha = 1f;
                _endAlpha = 0f;
                Scale = scale;
                Additive = true;
                AffectedByGravity = false;
            }
        }
    }
}
