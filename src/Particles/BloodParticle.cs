using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Maps;

namespace SignsOfLife.Particles
{
    /// <summary>
    /// A drop of blood in the bleeder's colour: it falls, sticks where it lands and fades.
    /// </summary>
    internal class BloodParticle : CollisionParticle
    {
        public BloodParticle(LivingEntity bleeder, Vector2 position, Vector2 velocity, Color color)
            : base(bleeder, position, velocity, "blood_drop", 3000)
        {
            _curColor = color;
            _sticksToMobs = false;
            _sticksToPlayers = false;
            _fadeOut = true;
            _fadeOutTime = 2000f;
        }
    }
}
