/*
 * A Spriter-animated mob that is kept at full health and wanders at random. Each update resets its
 * health and speed and runs the base update. Unless it is dying or PooBrain is set, it may then
 * pick a new idle, walk-left or walk-right action. PerformActionHelper applies the chosen action
 * by setting direction, flip, movement and animation.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class GreyGuy : Mobs.SpriterMob
    {
        public GreyGuy(): base("GreyGuy", "Spriter/GGTest/dingus", 125, 254, 6.0f)
        {
            _livingEntityType = LivingEntityType.GREYGUY;

            fp = 0.35f;
            fo = 0.35f;

            _speed = fp;
            JumpHeight = 6.0f;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            Health = MaxHealth; // always full health!
            // This overrides the 0.35 set in the constructor on every frame, so fp and _speed are
            // 0.5 from the first update on.
            _speed = fp = 0.5f;

            base.Update(gameTime, map);

            _animator.Speed = 1F;

            if (Dying)
                return;

            UpdateAwareness(gameTime);

            if (!PooBrain)
            {
                UpdateWithAI(gameTime, map);
            }
        }

        private void UpdateWithAI(GameTime gameTime, Map map)
        {
            // If the mob is blocked while walking, setting fn to fm meets the fn >= fm test below,
            // so a new action is chosen this frame unless the edge check skips it.
            if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT && !_canMoveLeft)
            {
                fn = fm;
            }
            if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT && !_canMoveRight)
            {
                fn = fm;
            }

            bool useDefaultAI = true;

            // On an edge that is not a cliff, no new action is chosen this frame.
            if (IsOnEdge && !IsOnCliff)
            {
                useDefaultAI = false;
            }

            if (useDefaultAI)
            {
                //Perform movement
                if (fn >= fm)
                {
                    fn = 0;
                    // Idle has a 0.35 chance. Otherwise a second draw splits the rest evenly, so
                    // left and right each get 0.65 × 0.5 = 0.325.
                    if (MathUtils.random.NextDouble() < 0.35)
                    {
                        PerformAction(LivingEntityAction.IDLE, 1000, 2000);
                        return;
                    }
                    else if (MathUtils.random.NextDouble() < 0.5)
                    {
                        PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
                        return;
                    }
                    else
                    {
                        PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
                        return;
                    }
                }
            }
        }

        protected override void PerformActionHelper(
            LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.IDLE:
                    isMoving = false;
                    PlayPersistentAnimation("idle", 0.25F);
                    break;

                case LivingEntityAction.WALK_LEFT:
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = true;
                    _speed = fp;
                    // A negative X scale mirrors the sprite to face left; IsFlipped is false here
                    // and true for the right walk.
                    _animator.Scale = new Vector2(-1, 1);

                    PlayPersistentAnimation("walk", 0.25F);
                    break;

                case LivingEntityAction.WALK_RIGHT:
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = true;

                    _speed = fp;
                    _animator.Scale = new Vector2(1, 1);

                    PlayPersistentAnimation("walk", 0.25F);
                    break;

                default:
                    // Other actions fall back to the base behaviour.
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }
    }
}
