/*
 * Defines a boss creature on top of SimpleRiggedMob: the constructor sets its size, animations,
 * ranges and flags, and InitializeDrops lists its loot. No AI method is overridden here, so its
 * stomping, pecking and kicking come from the inherited behaviour working with the values set in
 * the constructor.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Bosses
{
    /// <summary>
    /// The first Mechington: a hulking robot chicken that stomps after its target and pecks and
    /// kicks it.
    /// </summary>
    class BuffMechington : SimpleRiggedMob
    {
        public BuffMechington()
            : base("Buff Mechington", 120, 160, 12f)
        {
            _livingEntityType = LivingEntityType.BUFFMECHINGTON;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/BuffMechington/buff_mechington_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/BuffMechington/buff_mechington_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/BuffMechington/buff_mechington_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/BuffMechington/buff_mechington_die"));
            StartIdle();
            _wanderAttackRange = 80f;
            fp = 0.5f;
            HostileToPlayer = true;
            _important = true;
            CanBeTeleported = false;
            ViewRange = 1200f;
            BoundingRadiusRough = 300;
            KnockbackMultiplier = 2f;
            DynamicEntityType = DynamicEntityType.ROBOT_CHICKEN;
            // Two bones are registered as collision points, the head and the front foot, one for
            // each of its two attacks, the peck and the kick.
            AddBoneCollisionPoint("buff_mechington_head");
            AddBoneCollisionPoint("buff_mechington_foot_front");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.MICROCHIP, 2, 4, 1f);
            AddDrop(InventoryItemType.BALL_BEARING, 2, 6, 1f);
        }
    }
}
