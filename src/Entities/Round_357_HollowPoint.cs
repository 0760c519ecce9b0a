/*
 * Defines the .357 hollow-point bullet as a SimpleProjectile launched from a rotation at speed
 * 100, typed ROUND_357_HOLLOWPOINT with metal material.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.HeldItems.Guns.Projectiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class Round_357_HollowPoint : SimpleProjectile
    {
        private static string _name = ".357 Hollow Point";

        public Round_357_HollowPoint(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, rotation, owner, gunDamageModifier)
        {
            _speed = 100;

            // The rotation is offset by -90 degrees, as in the other rotation-launched
            // projectiles, and the scaled direction is added to whatever velocity the base
            // constructor set.
            Vector2 vel = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            Velocity += vel * _speed;

            ProjectileType = ProjectileType.ROUND_357_HOLLOWPOINT;
            ProjectileMaterial = ProjectileMaterial.METAL;
        }
    }
}
