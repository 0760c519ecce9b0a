/*
 * Defines the amber flare, a Flare variant with the amber flare particle effect whose
 * `_alertsAliens` flag is set on construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.UI;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class AmberFlare : Flare
    {
        private static string _name = "Amber Flare";
        public AmberFlare(float x, float y, Vector2 velocity, LivingEntity owner)
            :base(_name, x, y, velocity, owner, "ParticleEffects/flare_amber", 24000,9,14, true)
        {
            _alertsAliens = true;
        }
    }
}
