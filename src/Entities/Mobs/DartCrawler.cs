using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// A crawler that fires darts from its back at targets it can see.
    /// </summary>
    class DartCrawler : RiggedMob
    {
        public DartCrawler()
            : base("Dart Crawler", 60, 40, 6f)
        {
            _livingEntityType = LivingEntityType.DART_CRAWLER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/DartCrawler/dart_crawler_die"));
            StartAnimation("idle");
            PlayPersistentAnimation("idle", _defaultTransitionTime);
            _animationOffsetX += 60 / 2;
            _animationOffsetY += 40;
            _wanderAttackRange = 30f;
            fp = 0.3f;
            HostileToPlayer = true;
            AddBoneCollisionPoint("dart_crawler_head");
        }

        private int _shotCooldownMS;

        /// <summary>Fires a dart at a target within 600 px that it can see.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            _shotCooldownMS -= gameTime.ElapsedGameTime.Milliseconds;
            Vector2 from = new Vector2(CurGlobalCenter.X, Y);
            if (_shotCooldownMS <= 0 && fn >= fm && CanShootAt(Target, from, 600f))
            {
                _shotCooldownMS = 3000;
                PerformAction(Target.CurGlobalCenter.X > CurGlobalCenter.X ? LivingEntityAction.ATTACK_RIGHT : LivingEntityAction.ATTACK_LEFT, 800, 800);
                Vector2 direction = Vector2.Normalize(Target.CurGlobalCenter - from);
                EntityHandler.AddBottomProjectile(_map, new CrawlerDart(from.X, from.Y, 5, 5, direction * 14f, this));
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.AMMO_CRAWLER_DART, 1, 4, 0.75f);
            AddDrop(InventoryItemType.RAW_CRAWLER_MEAT, 0, 1, 1f);
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
    }
}
