/*
 * Sets up a crawler pod mob that cannot jump, be shoved or be teleported. It notices things within
 * 120 px, attacks within 50 px through its tendril bone and registers a crawler medulla drop.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// A rooted crawler pod: it does not move, and lashes out at anything that comes within reach.
    /// </summary>
    class CrawlerPod : SimpleRiggedMob
    {
        public CrawlerPod()
            : base("Crawler Pod", 48, 48, 0f)
        {
            _livingEntityType = LivingEntityType.CRAWLER_POD;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/CrawlerPod/crawler_pod_idle"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/CrawlerPod/crawler_pod_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/CrawlerPod/crawler_pod_die"));
            // StartIdle must come after the animations are added because it starts "idle". It also
            // moves the rig origin to the box's bottom middle, here (24, 48).
            StartIdle();
            _wanderAttackRange = 50f;
            fp = 0f;
            _canShoveAround = false;
            CanBeTeleported = false;
            HostileToPlayer = true;
            ViewRange = 120f;
            AddBoneCollisionPoint("crawler_pod_tendril");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.CRAWLER_MEDULLA, 0, 1, 0.5f);
        }
    }
}
