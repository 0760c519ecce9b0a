using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// The queen of an ant hive: huge and slow, she spits globs of goo at intruders and slashes
    /// those close by.
    /// </summary>
    class AntQueen : SimpleRiggedMob
    {
        public AntQueen()
            : base("Ant Queen", 140, 90, 4f)
        {
            _livingEntityType = LivingEntityType.ANT_QUEEN;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/AntQueen/ant_queen_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/AntQueen/ant_queen_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/AntQueen/ant_queen_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/AntQueen/ant_queen_die"));
            StartIdle();
            _wanderAttackRange = 70f;
            fp = 0.2f;
            HostileToPlayer = true;
            ViewRange = 1000f;
            BoundingRadiusRough = 250;
            AddBoneCollisionPoint("ant_queen_scythe");
        }

        /// <summary>Spits a glob of goo at a target within 700 px that she can see.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            Vector2 from = GetGlobalBonePosition("ant_queen_head", Vector2.Zero);
            Vector2 direction;
            if (TryShoot(gameTime, from, 700f, 4000, out direction))
                EntityHandler.AddBottomProjectile(_map, new AntQueenSpitGlob(from.X, from.Y, 5, 5, direction * 10f, this));
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.ANT_QUEEN_SCYTHE, 0, 1, 0.5f);
            AddDrop(InventoryItemType.ANT_QUEEN_CLAW_SECTION, 1, 2, 1f);
            AddDrop(InventoryItemType.ANT_CHITIN, 2, 4, 1f);
        }
    }
}
