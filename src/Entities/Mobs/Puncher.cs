/*
 * Sets up a melee brawler that jumps 10 and attacks within 40 px through its front fist. It has a
 * knockback multiplier of 2 and registers a chitinous plate drop.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// An armoured brawler: it walks up to its target and punches hard.
    /// </summary>
    class Puncher : SimpleRiggedMob
    {
        public Puncher()
            : base("Puncher", 48, 80, 10f)
        {
            _livingEntityType = LivingEntityType.PUNCHER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Puncher/puncher_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Puncher/puncher_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Puncher/puncher_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Puncher/puncher_die"));
            StartIdle();
            _wanderAttackRange = 40f;
            fp = 0.45f;
            HostileToPlayer = true;
            KnockbackMultiplier = 2f;
            // The hit point sits on the front fist bone, the one its attack swings.
            AddBoneCollisionPoint("puncher_fist_front");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.CHITINOUS_PLATE, 1, 2, 0.5f);
        }
    }
}
