/*
 * Builds a metal shotgun pellet on SimpleProjectile. Its speed comes either from the caller or
 * from the length of a given velocity. Both constructors set the same type, material and
 * skip-pixel value.
 */
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class ShotgunPellet : SimpleProjectile
    {
        private static string _name = "Shotgun Pellet"; // Name of item (literal).

        public ShotgunPellet(float x, float y, int width, int height, float rotation, DynamicEntity owner, float speed, float gunDamageModifier)
            : base(_name, x, y, width, height, rotation, owner, gunDamageModifier)
        {
            _speed = speed;

            Vector2 lookDirection = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            // The aim direction is the rotation in degrees shifted by 90, scaled by the caller's
            // speed and added to the base velocity.
            this.Velocity += lookDirection * _speed;

            this.ProjectileType = ProjectileType.SHOTGUN_PELLET;
            _skipPixels = 7;
            this.ProjectileMaterial = ProjectileMaterial.METAL; // Default.
        }

        public ShotgunPellet(float x, float y, int width, int height, Vector2 velocity, DynamicEntity owner, float gunDamageModifier = 1f)
            : base(_name, x, y, width, height, velocity, owner, gunDamageModifier)
        {
            this.Velocity = velocity;
            // Speed is the vector's length; for example, (6, 8) gives 10.
            this._speed = this.Velocity.Length();

            this.ProjectileType = ProjectileType.SHOTGUN_PELLET;
            _skipPixels = 7;
            this.ProjectileMaterial = ProjectileMaterial.METAL; // Default.
        }
    }
}
