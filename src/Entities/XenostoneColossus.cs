/*
 * Defines a creature built on SpriterMob that damages the player through named bones and runs a
 * two-state AI. Each Update lights the area around it, then, unless dying, updates awareness and
 * melee and, when PooBrain is false, runs the state logic. Both states search for a target within
 * ViewRange whenever fn has reached fm; finding one switches to ANGRY, and a target closer than
 * 800 units triggers the attack. Animator callbacks resume the persistent animation after a flinch
 * and add a sound and screen shake on the heavy impact event.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class XenostoneColossus : Mobs.SpriterMob
    {
        public XenostoneColossus()
            : base("Xenostone Colossus", "Spriter/Creatures/XenostoneColossus/xenostoneColossus", 500, 270)
        {
            _livingEntityType = LivingEntityType.XENOSTONE_COLOSSUS;
            CanScan = true;
            ViewRange = 1000;
            _meleeDamage = 15;
            AIState = AIState.IDLE;
            _boundingRadiusRough = 1000;
            _collidesWithPlayer = true;

            // Bones registered for player collision, which _collidesWithPlayer above switches on.
            _playerCollisionBoneNames.Add("xenostone_colossus_hand_front");
            _playerCollisionBoneNames.Add("xenostone_colossus_hand_back");
            _playerCollisionBoneNames.Add("xenostone_colossus_torso");
            _playerCollisionBoneNames.Add("xenostone_colossus_base_foreground");

            Health = 1000;
            MaxHealth = 1000;

            SetBestiaryScale(1f);
            SetBestiaryOffset(10, 15);
        }


        /// <summary>
        /// Puts the creature into the IDLE action once the animator is ready, going straight to the
        /// base PerformAction.
        /// </summary>
        protected override void AnimatorLoaded()
        {
            base.PerformAction(LivingEntityAction.IDLE);
        }

        /// <summary>
        /// Only a finished flinch is handled; it hands back to ContinuePersistentAnimation, and
        /// other finished animations are neither handled here nor passed to the base.
        /// </summary>
        protected override void _animator_AnimationFinished(string animationName)
        {
            if (animationName == "flinch")
            {
                ContinuePersistentAnimation();
            }
        }


        protected override void _animator_EventTriggered(string eventName)
        {
            // Base handling runs first for every event; the heavy impact event adds a sound and a
            // screen shake on top.
            base._animator_EventTriggered(eventName);
            if (eventName == "sfx_heavyImpact")
            {
                PlaySoundEffect("heavyImpact", 1.0f, 0, 2500);
                ShakeScreen(8, 2000, 1500);
            }

        }


        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            base.Update(gameTime, map);
            // Lighting is refreshed before the Dying check, so it continues while the death
            // animation plays.
            map.NaiveLightRadiusDynamic(this.CurGlobalCenter, 6);

            if (Dying)
            {
                return;
            }

            UpdateAwareness(gameTime);
            UpdateMelee(gameTime);

            if (!PooBrain)
            {
                UpdateWithAI(gameTime, map);
            }
        }


      

        /// <summary>
        /// The base applies the damage first; a flinch is layered on only when CanFlinch allows,
        /// using the default transition time multiplied by 1000.
        /// </summary>
        public override void Damaged(float damage, Vector2 collisionPoint, Demina.Bone bone)
        {
            base.Damaged(damage, collisionPoint, bone);

            if (CanFlinch())
            {
                PlayAnimationOnce("flinch", _defaultTransitionTime * 1000f);
            }
        }

        private bool CanFlinch()
        {
            // Refuses a flinch during DEPLOY or DIE, or while flinch is current or already queued
            // next, so repeated hits don't restart it; the null check guards an empty queue.
            if (_curLivingEntityAction != LivingEntityAction.DEPLOY && _curLivingEntityAction != LivingEntityAction.DIE && _animator.CurrentAnimation.Name != "flinch")
            {
                if (_animator.NextAnimation == null || _animator.NextAnimation.Name != "flinch")
                {
                    return true;
                }
            }
            return false;
        }

        private void UpdateWithAI(Microsoft.Xna.Framework.GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            // While DisruptTime is positive the state logic is skipped, so no target search or
            // state change happens.
            if (DisruptTime > 0)
            {
                return;
            }

            // States other than IDLE and ANGRY do nothing here.
            switch (AIState)
            {
                case AIState.IDLE:
                    {
                        UpdateAI_Idle();
                        break;
                    }
                case AIState.ANGRY:
                    {
                        UpdateAI_Angry();
                        break;
                    }
            }
        }



        public void UpdateAI_Idle()
        {
            // Acts only once fn has reached fm, then resets fn to 0; between those points the
            // state is left unchanged.
            if (fn >= fm)
            {
                fn = 0;
                Target = FindTarget(ViewRange, true, true);
                if (Target != null)
                {
                    AIState = AIState.ANGRY;
                    return;
                }
                else
                {
                    if (_curLivingEntityAction != LivingEntityAction.IDLE)
                    {
                        // Falls back to IDLE only when not already idle, so the idle action isn't
                        // restarted on every check.
                        base.PerformAction(LivingEntityAction.IDLE, 1000, 1000);
                    }
                }
            }
        }

        private bool IsAttacking()
        {
            if (_curLivingEntityAction == LivingEntityAction.ATTACK_RIGHT)
            {
                return true;
            }

            return false;
        }
       
        public void UpdateAI_Angry()
        {
            if (fn >= fm)
            {
                fn = 0;
                Target = FindTarget(ViewRange, true, true);
                if (Target == null)
                {
                    AIState = AIState.IDLE;
                    return;
                }
                // Example: a target 600 units away triggers ATTACK_RIGHT, while one at 900 falls
                // back to IDLE and the state stays ANGRY.
                if (SignsOfLife.Utils.GeomUtils.distance(Target.CurGlobalCenter, this.CurGlobalCenter) < 800)
                {
                    PerformAction(LivingEntityAction.ATTACK_RIGHT, 5000, 5000);
                }



                else
                {
                    if (_curLivingEntityAction != LivingEntityAction.IDLE)
                    {
                        base.PerformAction(LivingEntityAction.IDLE, 1000, 1000);
                    }
                }
            }
        }


        protected override void StartDeath()
        {
            // Base death handling runs before the DIE action, which sets Dying and zero health
            // below.
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // Every action starts from a reset of movement, collisions and animator speed; only
            // ATTACK_RIGHT turns collisions back on, so _collisionsEnabled is true only during the
            // attack.
            isMoving = false;
            _collisionsEnabled = false;
            _animator.Speed = 1;
            switch (livingEntityAction)
            {
                case LivingEntityAction.ATTACK_RIGHT:
                    _collisionsEnabled = true;
                    isMoving = false;
                    // The attack always plays unflipped.
                    IsFlipped = false;
                    PlayAnimationOnce("melee_atk0");
                    break;
                case LivingEntityAction.DIE:
                    this.Dying = true;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    this.Health = 0;
                    isMoving = false;
                    PlayPersistentAnimation("death");
                    PlayDeathEffects();
                    return;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }


        public override void Collided(SignsOfLife.Utils.IntPoint collidedTileLoc, BoxSide collidedSide, Microsoft.Xna.Framework.Vector2 velocityAtImpact, Microsoft.Xna.Framework.Vector2 collisionPoint)
        {
            // Adds nothing to the base collision handling.
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
        }


    }
}
