/*
 * Defines a flying enemy whose host AI steers its velocity directly rather than walking. Each
 * update it keeps or finds a target, aims at it or at a drifting point ahead, eases Velocity
 * toward that heading and faces the way it moves. With no target it also picks random left or
 * right wander actions.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A flying creature: it hovers about and dives straight at its target.
    /// </summary>
    class Flyer : SimpleRiggedMob
    {
        public Flyer()
            : base("Flyer", 40, 30, 0f)
        {
            _livingEntityType = LivingEntityType.FLYER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Flyer/flyer_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Flyer/flyer_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Flyer/flyer_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Flyer/flyer_die"));
            StartIdle();
            _wanderAttackRange = 0f;
            // The Flyer flies until death, and its jump height is zero.
            FlyUntilDeath();
            HostileToPlayer = true;
            ViewRange = 900f;
            CollisionsEnabled = true;
            AddBoneCollisionPoint("flyer_body");
        }

        /// <summary>Flies toward its target (or drifts about), steering its velocity.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // A lost or invalid target is replaced by a new search within ViewRange on every
            // update.
            if (!TargetStillValid(Target))
                Target = FindTarget(ViewRange, true, false);

            CollisionsEnabled = true;
            // With no target the goal is 100 px ahead in Direction, raised or lowered by sin(fn /
            // 500) times 40, so it weaves between -40 and +40 px.
            Vector2 goal = Target != null ? Target.CurGlobalCenter : CurGlobalCenter + new Vector2(Direction * 100f, (float)System.Math.Sin(fn / 500f) * 40f);
            Vector2 toGoal = goal - CurGlobalCenter;
            // A zero vector is left as it is, because normalizing a zero Vector2 gives NaN.
            if (toGoal != Vector2.Zero)
                toGoal.Normalize();
            // Velocity moves 5% of the way toward the desired velocity each update: from rest with
            // a desired (4, 0) it becomes (0.2, 0) after one step. The speed is 4 with a target
            // and 1.5 without.
            Velocity = Vector2.Lerp(Velocity, toGoal * (Target != null ? 4f : 1.5f), 0.05f);
            // Facing follows the horizontal velocity; a zero X counts as right.
            Direction = Velocity.X >= 0 ? 1 : -1;
            IsFlipped = Direction == 1;
            if (Target == null && fn >= fm)
            {
                // Without a target, once fn reaches fm it picks left or right at even odds for
                // 1000 to 3000 ms.
                PerformAction(MathUtils.random.NextDouble() < 0.5 ? LivingEntityAction.WALK_LEFT : LivingEntityAction.WALK_RIGHT, 1000, 3000);
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.CHITINOUS_PLATE, 0, 1, 0.3f);
        }
    }
}
