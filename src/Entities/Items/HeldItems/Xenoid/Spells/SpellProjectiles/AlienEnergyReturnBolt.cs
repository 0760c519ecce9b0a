/*
 * A seeking bolt that flies to its target without gravity or ground collision and, when it hits a
 * player, adds alien energy to that player. The constructor sets the base MagicProjectile flags.
 * The hit handler runs the base hit logic first, then adds AlienEnergyValue and caps the result at
 * the player's maximum.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class AlienEnergyReturnBolt : Entities.Items.Weapons.Guns.Projectiles.MagicProjectile
    {
        /// <summary>
        /// Keeps the returnAmount argument, which is also passed to the base constructor in the
        /// alien-energy position.
        /// </summary>
        private int _returnAmount;

        public AlienEnergyReturnBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int returnAmount, float damageMod) : base(spell, map, x, y, velocity, owner, target, returnAmount, damageMod)
        {
            Seeking = true;
            CollidesWithGround = false;
            InfiniteRange = true;
            NoticesGravity = false;
            HarmsPlayers = true;
            HarmsMobs = false;

            OnlyCheckTarget = true;

            _returnAmount = returnAmount;
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);
            PlayerEntity player = lE as PlayerEntity;
            if (player != null)
            {
                player.AlienEnergy += AlienEnergyValue;
                // Clamp after adding: with energy 95, value 10 and max 100, the sum 105 is cut
                // back to 100.
                if (player.AlienEnergy > player.MaxAlienEnergy) player.AlienEnergy = player.MaxAlienEnergy;
            }
        }
    }
}
