/*
 * Sets up a ranged mob that spits three glob particles from its head bone when TryShoot allows,
 * after the base AI on each tick. Within 30 px it attacks in melee instead.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// Keeps its distance and spits corrosive globs at its target; bites what comes close.
    /// </summary>
    class Spitter : SimpleRiggedMob
    {
        public Spitter()
            : base("Spitter", 40, 50, 8f)
        {
            _livingEntityType = LivingEntityType.SPITTER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_die"));
            StartIdle();
            _wanderAttackRange = 30f;
            fp = 0.35f;
            HostileToPlayer = true;
            AddBoneCollisionPoint("spitter_head");
        }

        /// <summary>Spits at a target within 450 px that it can see.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // The globs start at the head bone's world position, so they follow the head's current
            // pose.
            Vector2 from = GetGlobalBonePosition("spitter_head", Vector2.Zero);
            Vector2 direction;
            // TryShoot gates on a 2500 ms cooldown and a 450 px range with sight, turns the
            // spitter to attack and returns a unit aim.
            if (TryShoot(gameTime, from, 450f, 2500, out direction))
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each glob turns the aim by a random angle in [-0.15, 0.15) radians and moves
                    // at 9 along it. The three shots therefore fan out over at most about 17
                    // degrees.
                    Vector2 spread = GeomUtils.rotatePoint(direction, Vector2.Zero, (float)(MathUtils.random.NextDouble() - 0.5) * 0.3f);
                    _map.AboveLightingManualParticles.Add(new SpitterSpitParticle(this, from, spread * 9f, 3000));
                }
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.SPITTER_GLAND, 0, 1, 0.5f);
        }
    }
}
