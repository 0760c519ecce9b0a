/*
 * Defines the .45 ACP bullet as a SimpleProjectile with two constructors. One launches from a
 * rotation at speed 80 and the other takes an explicit velocity; both mark it as a metal
 * ROUND_45ACP round.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class Round_45ACP : SimpleProjectile
    {
        private static string _projectileName = ".45acp Round";
        
        public Round_45ACP(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_projectileName, x, y, width, height, rotation, owner, gunDamageModifier)
        {
            _speed = 80;

            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            // The scaled direction is added, not assigned, so it stacks on any velocity the base
            // constructor set from the same rotation.
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.ROUND_45ACP;
            ProjectileMaterial = ProjectileMaterial.METAL;
        }

        public Round_45ACP(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1.0f)
            : base(_projectileName, x, y, width, height, velocity, owner, gunDamageModifier)
        {
            // The velocity is also passed to the base; _speed is then derived from its length,
            // e.g. (48, 64) gives 80.
            Velocity = velocity;
            _speed = Velocity.Length();

            ProjectileType = ProjectileType.ROUND_45ACP;
            ProjectileMaterial = ProjectileMaterial.METAL;
        }
    }
}
