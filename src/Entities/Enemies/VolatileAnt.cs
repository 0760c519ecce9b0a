/*
 * Defines an ant that dies instead of attacking and explodes when it dies. PerformActionHelper
 * turns either attack action into zero Health, and PlayDeathEffects makes the host set off an
 * explosion at its center.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Enemies
{
    /// <summary>
    /// A swollen ant that runs at its target and bursts in an explosion.
    /// </summary>
    class VolatileAnt : SimpleRiggedMob
    {
        public VolatileAnt()
            : base("Volatile Ant", 40, 28, 6f)
        {
            _livingEntityType = LivingEntityType.ANT_VOLATILE;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Ant/ant_volatile_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Ant/ant_volatile_walk"));
            // No attack animation is loaded, because an attack never plays; it ends in death
            // instead.
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Ant/ant_volatile_die"));
            StartIdle();
            _wanderAttackRange = 30f;
            fp = 0.8f;
            HostileToPlayer = true;
        }

        /// <summary>Its attack is to burst.</summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // Either attack sets Health to 0 and returns, so the base attack never runs and death
            // is left to the normal health handling.
            if (livingEntityAction == LivingEntityAction.ATTACK_LEFT || livingEntityAction == LivingEntityAction.ATTACK_RIGHT)
            {
                Health = 0f;
                return;
            }
            base.PerformActionHelper(livingEntityAction);
        }

        protected override void PlayDeathEffects()
        {
            // Only the host creates the explosion. PlayDeathEffects does not call the base method,
            // so the host explosion is its only death effect. A zero or negative ExplosionPower or
            // ExplosionRange falls back to 40 and 2.
            if (NetworkUtils.IsHost && _map != null)
                _map.BetterExplosion(CurGlobalCenter, ExplosionPower > 0f ? ExplosionPower : 40f, ExplosionRange > 0f ? ExplosionRange : 2f, false, false, this);
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.ANT_ICHOR, 0, 1, 0.5f);
        }
    }
}
