/*
 * Runs a flying mob whose AI tick takes one of two paths, picked by the ReturnToBase flag. On the
 * return path it drops its target, climbs, and marks itself dead once it is far enough away. On
 * the attack path it keeps or finds a target, eases toward a point above it, and fires a dart
 * whenever its countdown has run out and a shot is possible. The countdown field persists across
 * ticks and only the attack path reads or resets it.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A flying security drone: it hovers above the players it finds and puts them to sleep with
    /// tranquiliser darts, then flies back to its base.
    /// </summary>
    class ScanningDrone : SimpleRiggedMob
    {
        /// <summary>
        /// Once true, every later UpdateWithAI call takes the climb-away path, so the drone never
        /// targets or shoots again; nothing in this class sets it.
        /// </summary>
        public bool ReturnToBase;
        /// <summary>
        /// Starts at 2000, so the first dart can come two seconds into the drone's life, while
        /// later shots are spaced 4000 ms apart.
        /// </summary>
        private int _shotCooldownMS = 2000;

        public ScanningDrone()
            : base("Scanning Drone", 40, 24, 0f)
        {
            _livingEntityType = LivingEntityType.SCANNING_DRONE;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/ScanningDrone/scanning_drone_idle"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/ScanningDrone/scanning_drone_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/ScanningDrone/scanning_drone_die"));
            StartIdle();
            _wanderAttackRange = 0f;
            FlyUntilDeath();
            HostileToPlayer = true;
            ViewRange = 900f;
            CanBleed = false;
            _bloodSpray = false;
        }

        /// <summary>Hovers above its target and shoots darts; once sent home it climbs away and is gone.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            if (ReturnToBase)
            {
                Target = null;
                // The 0.05 lerp eases the velocity toward straight up at 6 each update; for
                // example, from (3, 0) one step gives (2.85, -0.3).
                Velocity = Vector2.Lerp(Velocity, new Vector2(0f, -6f), 0.05f);
                // The drone is removed once Y is below minus its height or it is more than 2000
                // from the first player; with no players, only the height test can end it.
                if (Y < -Height || (_map.Players.Count > 0 && !GeomUtils.isWithin(_map.Players[0].CurGlobalCenter, CurGlobalCenter, 2000f)))
                    IsDead = true;
                return;
            }

            // A target is kept while still valid, so a new search runs only after the old one is
            // lost.
            if (!TargetStillValid(Target))
                Target = FindTarget(ViewRange, true, false);
            // The goal is 200 above the target's centre, since negative Y is the direction the
            // return path climbs in; with no target the goal is its own centre, so it eases to a
            // stop.
            Vector2 goal = Target != null ? Target.CurGlobalCenter + new Vector2(0f, -200f) : CurGlobalCenter;
            Vector2 toGoal = goal - CurGlobalCenter;
            // Inside 8 units of the goal the wanted velocity is zero, so the drone settles instead
            // of overshooting back and forth; otherwise it is speed 3 toward the goal, blended in
            // at 5% per update.
            Velocity = Vector2.Lerp(Velocity, toGoal.Length() > 8f ? Vector2.Normalize(toGoal) * 3f : Vector2.Zero, 0.05f);

            // The countdown keeps running with no target, so it can already be negative and fire
            // as soon as a target in range is found.
            _shotCooldownMS -= gameTime.ElapsedGameTime.Milliseconds;
            if (Target != null && _shotCooldownMS <= 0 && CanShootAt(Target, CurGlobalCenter, 500f))
            {
                _shotCooldownMS = 4000;
                PlayAnimationOnce("attack");
                float rotation = GeomUtils.getAimAngleRad(CurGlobalCenter, Target.CurGlobalCenter) + MathHelper.PiOver2;
                EntityHandler.AddBottomProjectile(_map, new DroneTranqDart(CurGlobalCenter.X, CurGlobalCenter.Y, 5, 5, rotation, this, 1f));
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.MICROCHIP, 1, 2, 0.75f);
        }
    }
}
