/*
 * A seeking, infinite-range bolt that ignores ground and checks collision only against its target.
 * Hitting a player adds AlienEnergyValue to that player's alien energy, capped at MaxAlienEnergy.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class TeleportProjectile : MagicProjectile
    {
        private int _returnAmount;

        public TeleportProjectile(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner,
            LivingEntity target, int returnAmount, float damageMod)
            : base(spell, map, x, y, velocity, owner, target, returnAmount, damageMod)
        {
            _returnAmount = returnAmount;

            Seeking = true;
            CollidesWithGround = false;
            InfiniteRange = true;
            NoticesGravity = false;

            HarmsPlayers = true;
            HarmsMobs = false;
            OnlyCheckTarget = true;
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            // Non-player targets get only the base hit handling. Example: energy 90, max 100 and
            // value 25 give 115, which is clamped to 100.
            if (lE is PlayerEntity pe)
            {
                pe.AlienEnergy += AlienEnergyValue;
                if (pe.AlienEnergy > pe.MaxAlienEnergy)
                {
                    pe.AlienEnergy = pe.MaxAlienEnergy;
                }
            }
        }
    }
}
