/*
 * Sets up a hostile xenoid mob on the rigged-mob base. The constructor loads four named
 * animations, starts it idle, sets its attack range and a pale cyan blood colour, and adds a
 * collision point on its arm bone, while InitializeDrops registers its one drop type.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A shard of living xenite risen from a remnant deposit; its blows deal xenite damage.
    /// </summary>
    class XeniteRemnant : SimpleRiggedMob
    {
        public XeniteRemnant()
            : base("Xenite Remnant", 40, 64, 8f)
        {
            _livingEntityType = LivingEntityType.XENITE_REMNANT;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/XeniteRemnant/xenite_remnant_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/XeniteRemnant/xenite_remnant_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/XeniteRemnant/xenite_remnant_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/XeniteRemnant/xenite_remnant_die"));
            // Runs after the four AddAnimation calls, so the "idle" animation is already
            // registered when the mob starts idling.
            StartIdle();
            _wanderAttackRange = 40f;
            fp = 0.35f;
            HostileToPlayer = true;
            _isXenoid = true;
            BloodColor = new Color(190, 255, 255);
            AddBoneCollisionPoint("xenite_remnant_arm");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.XENITE_CRYSTALFORM, 1, 2, 0.75f);
        }
    }
}
