/*
 * Sets up a stone mob that jumps 6 and attacks within 45 px with its front arm. It has a flat
 * damage reduction of 4, bleeds a grey-brown colour and registers core, arm and lip drops.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// A slow creature of living rock; its stone hide shrugs off much of every hit.
    /// </summary>
    class GeoGuy : SimpleRiggedMob
    {
        public GeoGuy()
            : base("GeoGuy", 56, 76, 6f)
        {
            _livingEntityType = LivingEntityType.GEOGUY;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/GeoGuy/geoguy_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/GeoGuy/geoguy_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/GeoGuy/geoguy_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/GeoGuy/geoguy_die"));
            StartIdle();
            _wanderAttackRange = 45f;
            fp = 0.25f;
            HostileToPlayer = true;
            DamageReductionFlat = 4f;
            // Its blood uses this stone colour, RGB 120, 110, 100.
            BloodColor = new Color(120, 110, 100);
            // The front arm bone carries the hit point of its attack.
            AddBoneCollisionPoint("geoguy_arm_front");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.GEOGUY_CORE, 1, 1, 0.5f);
            AddDrop(InventoryItemType.GEOGUY_ARMS, 0, 1, 0.25f);
            AddDrop(InventoryItemType.GEOGUY_LIPS, 0, 1, 0.25f);
        }
    }
}
