/*
 * Sets up a dart-firing crawler with a 30 px melee range and its head as the hit point. On each AI
 * tick, after the base logic, TryShoot decides whether a dart may fly.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// A crawler that fires darts from its back at targets it can see.
    /// </summary>
    class DartCrawler : SimpleRiggedMob
    {
        public DartCrawler()
            : base("Dart Crawler", 60, 40, 6f)
        {
            _livingEntityType = LivingEntityType.DART_CRAWLER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_die"));
            StartIdle();
            _wanderAttackRange = 30f;
            fp = 0.3f;
            HostileToPlayer = true;
            AddBoneCollisionPoint("dart_crawler_head");
        }

        /// <summary>Fires a dart at a target within 600 px that it can see.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // Darts leave from the top edge of the box at its horizontal centre.
            Vector2 from = new Vector2(CurGlobalCenter.X, Y);
            Vector2 direction;
            // TryShoot checks the 3000 ms cooldown and the 600 px range and sight, turns the
            // crawler to attack and gives a unit aim. The 5 by 5 dart then moves at 14 along that
            // aim, so a target straight to the right gets velocity (14, 0).
            if (TryShoot(gameTime, from, 600f, 3000, out direction))
                EntityHandler.AddBottomProjectile(_map, new CrawlerDart(from.X, from.Y, 5, 5, direction * 14f, this));
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.AMMO_CRAWLER_DART, 1, 4, 0.75f);
            AddDrop(InventoryItemType.RAW_CRAWLER_MEAT, 0, 1, 1f);
        }
    }
}
