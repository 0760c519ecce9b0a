/*
 * Creates a fast metal .357 bullet on top of SimpleProjectile. It is either aimed from a rotation
 * at a fixed speed of 100, or launched with a ready-made velocity whose length becomes its speed.
 * Both paths set the same type and material.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;
namespace SignsOfLife.Entities
{
    class Round_357 : SimpleProjectile
    {
        private static string _name = ".357 Round"; // Name of item (literal).

        public Round_357(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, rotation, owner, gunDamageModifier)
        {
            _speed = 100;

            // The rotation in radians is converted to degrees and shifted by 90 before it becomes
            // a direction, and the scaled direction is added to whatever velocity the base
            // constructor left.
            Vector2 lookDirection = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            this.Velocity += lookDirection * _speed;

            this.ProjectileType = ProjectileType.ROUND_357;
            this.ProjectileMaterial = ProjectileMaterial.METAL; // Default.
        }

        public Round_357(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1f)
            : base(_name, x, y, width, height, velocity, owner, gunDamageModifier)
        {
            this.Velocity = velocity;
            // Speed is derived from the given vector, so a velocity of (30, 40) gives a speed of
            // 50.
            this._speed = this.Velocity.Length();

            this.ProjectileType = ProjectileType.ROUND_357;
            this.ProjectileMaterial = ProjectileMaterial.METAL; // Default.
        }

    }
}
