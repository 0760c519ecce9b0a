using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// A rigged mob whose rig stands at the bottom middle of its box: it idles once its animations
    /// are added, plays "die" when it dies, and a flier falls back to normal movement then.
    /// </summary>
    class SimpleRiggedMob : RiggedMob
    {
        private bool _fliesUntilDeath;
        private int _shotCooldownMS;

        public SimpleRiggedMob(string name, int width, int height, float jumpHeight)
            : base(name, width, height, jumpHeight)
        {
        }

        protected void StartIdle()
        {
            StartAnimation("idle");
            PlayPersistentAnimation("idle", _defaultTransitionTime);
            _animationOffsetX += Width / 2;
            _animationOffsetY += Height;
        }

        protected void FlyUntilDeath()
        {
            _fliesUntilDeath = true;
            MovementState = MovementState.FLYING;
            HasFallDamage = false;
        }

        /// <summary>
        /// Once the shot cooldown is over and the target is within range and in sight from the
        /// point, turns to attack, starts the cooldown again and gives the aim.
        /// </summary>
        protected bool TryShoot(GameTime gameTime, Vector2 from, float range, int cooldownMS, out Vector2 direction)
        {
            _shotCooldownMS -= gameTime.ElapsedGameTime.Milliseconds;
            direction = Vector2.Zero;
            if (_shotCooldownMS <= 0 && fn >= fm && CanShootAt(Target, from, range))
            {
                _shotCooldownMS = cooldownMS;
                PerformAction(Target.CurGlobalCenter.X > CurGlobalCenter.X ? LivingEntityAction.ATTACK_RIGHT : LivingEntityAction.ATTACK_LEFT, 800, 800);
                direction = Vector2.Normalize(Target.CurGlobalCenter - from);
                return true;
            }
            return false;
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            base.PerformActionHelper(livingEntityAction);
            if (_fliesUntilDeath && livingEntityAction == LivingEntityAction.DIE)
                MovementState = MovementState.NORMAL;
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
    }
}
