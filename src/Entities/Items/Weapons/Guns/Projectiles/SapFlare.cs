/*
 * A plain flare that passes the standard "ParticleEffects/flare" trail and the same numeric
 * settings as RocketFlare to Flare, alerts aliens, and adds no collision behaviour of its own.
 */
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class SapFlare : Flare
    {
        private static string _name = "Sap Flare";

        public SapFlare(float x, float y, Microsoft.Xna.Framework.Vector2 velocity, LivingEntity owner) :
            base(_name, x, y, velocity, owner, "ParticleEffects/flare", 14000, 7, 11, true)
        {
            _alertsAliens = true;
        }
    }
}
