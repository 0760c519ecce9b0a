/*
 * Defines a hostile ground enemy entirely through constructor settings and a drop list: size,
 * animations, a short attack range and a head collision point. No AI is overridden, so its
 * movement and biting come from the inherited behaviour.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Enemies
{
    /// <summary>
    /// A low crawler that scuttles back and forth along the ground and bites what it runs into.
    /// </summary>
    class CrawlMob : SimpleRiggedMob
    {
        public CrawlMob()
            : base("Crawler", 50, 26, 6f)
        {
            _livingEntityType = LivingEntityType.CRAWLER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Crawler/crawler_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Crawler/crawler_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Crawler/crawler_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Crawler/crawler_die"));
            StartIdle();
            // A 30 px attack range means it bites only targets it has nearly reached.
            _wanderAttackRange = 30f;
            fp = 0.7f;
            HostileToPlayer = true;
            // The head bone is the collision point for its bite.
            AddBoneCollisionPoint("crawler_head");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.RAW_CRAWLER_MEAT, 0, 1, 1f);
            AddDrop(InventoryItemType.CRAWLER_SPINE, 0, 2, 0.5f);
        }
    }
}
