/*
 * Defines a non-hostile ant through constructor settings and one drop; it has no AI override, so
 * its wandering and fighting back come from the inherited behaviour. Its mandible bone is
 * registered as its collision point.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Enemies
{
    /// <summary>
    /// A worker ant: it minds its business, but bites back at whatever attacks it.
    /// </summary>
    class NewAnt : SimpleRiggedMob
    {
        public NewAnt()
            : base("Ant", 40, 24, 6f)
        {
            _livingEntityType = LivingEntityType.ANT;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Ant/ant_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Ant/ant_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Ant/ant_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Ant/ant_die"));
            StartIdle();
            _wanderAttackRange = 25f;
            fp = 0.6f;
            // Not hostile to the player, so it does not seek players out the way the hostile ants
            // and crawlers do.
            HostileToPlayer = false;
            // The mandible bone is the collision point for its bite.
            AddBoneCollisionPoint("ant_mandible");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.ANT_CHITIN, 0, 1, 0.5f);
        }
    }
}
