/*
 * A Xenoid that starts out praying and not hostile to the player. It wanders while idle and fights
 * once it has a target. UpdateAI_Idle picks random idle or walk actions every 2000 ms, and
 * switches to ANGRY as soon as Target is set. UpdateAI_Angry then swings a random light or heavy
 * melee within 125 units, or otherwise runs toward the target. KeyframeTriggerEvent ties animation
 * to gameplay: attack keyframes open and close the hit window through CollisionsEnabled, a
 * finished attack resumes running, and a jump keyframe sets the launch velocity. Taking damage
 * switches it to FLEEING unless it is a client of a remote server.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.States;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    class XenoidNative : Xenoid
    {

        private static float DEFAULT_WALK_SPEED = .4f;
        private static float DEFAULT_RUN_SPEED = 1.5f;

        /// <summary>
        /// Centre-to-centre attack distance, wider than the churl's 90.
        /// </summary>
        private int MELEE_ENGAGE_RANGE = 125;

        private static string _textureDictionaryPath = "Animations/Xenoid/xenoidDict";

        public XenoidNative() : base("Xenoid", 32, 91,12)
        {
            _livingEntityType = LivingEntityType.XENOID;

            _animationOffsetX = 16;
            _animationOffsetY = 52;

            walkSpeed = DEFAULT_WALK_SPEED;
            runSpeed = DEFAULT_RUN_SPEED;

            Health = 100;
            MaxHealth = 100;

            this.HostileToPlayer = false;

            _deathSpriteOffset = new Vector2(-16, 13);
            _flippedDeathSpriteOffset = new Vector2(-28, 13);

            TextureDictionary td = ContentHandler.getTextureDictionary(_textureDictionaryPath);
            this._xenoidTexture = td.Texture;
            _staticDeathSpriteBounds = td.TextureCollection["staticDeathSprite"];

            // Praying is the native's starting state, set last in the constructor.
            this.AIState = AIState.PRAYING;

            SetBestiaryScale(1);
            SetBestiaryOffset(0, 10);
        }

        

        protected override void LoadAnimations()
        {
            this.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_idle"));
            this.AddAnimation("walk", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_walk"));
            this.AddAnimation("run", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_run"));
            this.AddAnimation("jump", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_jump"));
            this.AddAnimation("land", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_land"));
            this.AddAnimation("melee_light", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_meleeAtkLight"));
            this.AddAnimation("melee_heavy", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_meleeAtkHeavy"));
            this.AddAnimation("die", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_death"));
            this.AddAnimation("recall", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_recall"));
            // 'pray' reuses the recall clip.
            this.AddAnimation("pray", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_recall"));
            this.AddAnimation("surprise", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_surprise"));
        }
        #region overrides
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // The base handling runs first; the branches below then react to trigger strings
            // raised by animation keyframes.
            base.KeyframeTriggerEvent(sender, e);
            if(e.TriggerString == "animationComplete")
            {
                // Once any listed attack clip completes, the persistent animation becomes 'run'
                // and movement resumes right away, without waiting for the next AI decision.
                if (_animationPlayer.CurrentAnimation == "melee_light" ||
                    _animationPlayer.CurrentAnimation == "melee_heavy" ||
                    _animationPlayer.CurrentAnimation == "ranged" ||
                    _animationPlayer.CurrentAnimation == "backjumpIntoRanged")
                {
                    this._persistentAnimation = "run";
                    this.isMoving = true;
                    this.ContinuePersistentAnimation();
                }
            }
            else if(e.TriggerString == "attackStart")
            {
                // attackStart and attackEnd bracket the frames in which CollisionsEnabled is true.
                // The sword sound plays at the native's centre when the window opens.
                CollisionsEnabled = true;
                AudioHandler.PlayPositionalSoundFX("MeleeSword", CurGlobalCenter);
            }
            else if (e.TriggerString == "attackEnd")
            {
                CollisionsEnabled = false;
            }else if(e.TriggerString == "jump")
            {
                // Flipped launches to the left at -26, otherwise to the right at 26, with -8.5 on
                // Y in both cases.
                if(IsFlipped)
                {
                    Velocity = new Vector2(-26f,-8.5f);
                }
                else
                {

                    Velocity = new Vector2(26f, -8.5f);
                }
            }
        }
        /// <summary>
        /// Does not call the base. When connected to a remote server the AI state is left
        /// unchanged.
        /// </summary>
        public override void DamagedByEntity(DynamicEntity entityDamager)
        {
            if(!Network.NetworkUtils.IsConnectedToRemoteServer)
                this.AIState = AIState.FLEEING;
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            base.PerformActionHelper(livingEntityAction);
        }
        public override void Jump()
        {
            base.Jump();
            // KeyframeTriggerEvent sets the launch velocity when a 'jump' trigger arrives.
            PlayAnimationOnce("jump",.1f);
        }

        #endregion

        #region AI


        protected override void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            TimeSpan timespanSinceLastSeenTarget = DateTime.Now - _timeAtLastSeenTarget;
            _timeSinceLastSeenTarget = timespanSinceLastSeenTarget.TotalMilliseconds;

            // Reset to 2000 on every idle update. UpdateAI_Angry uses the same field as its pacing
            // delay.
            _curUpdateDelayMS = 2000;
            if (Target != null)
            {
                this.AIState = AIState.ANGRY;
                // Pre-filling the accumulator lets UpdateAI_Angry act on its first update instead
                // of waiting out the delay.
                _curUpdateDelayAccumulatorMS = _curUpdateDelayMS;
                return;
            }
            // willFall is false only on an edge that is not a cliff.
            bool willFall = true;

            if(IsOnEdge && !IsOnCliff)
            {
                willFall = false;
            }

            // Re-decides when the delay has elapsed or either side is blocked, unless standing on
            // a non-cliff edge; frustration always re-decides. Example: after 2000 ms on flat
            // ground it picks again, but on a non-cliff edge it keeps its action until
            // _frustrated.
            if ((willFall && (_curUpdateDelayAccumulatorMS >= _curUpdateDelayMS || !_canMoveLeft || !_canMoveRight)) ||_frustrated)
            {
                //It's time to do something different!
                _curUpdateDelayAccumulatorMS = 0;
                // A spooked native burrows instead of wandering, unless it is already burrowing.
                if(_spooked && _curLivingEntityAction != LivingEntityAction.BURROW_ESCAPE)
                {
                    PerformAction(LivingEntityAction.BURROW_ESCAPE,10000,10000);
                    return;
                }
                // Rolling the current action issues nothing. Because the accumulator was just
                // zeroed, that action then runs for another 2000 ms.
                switch (MathUtils.random.Next(3))
                {
                    case 0:
                        if (_curLivingEntityAction == LivingEntityAction.IDLE)
                            break;
                        PerformAction(LivingEntityAction.IDLE, 1000, 4000);
                        break;
                    case 1:
                        if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT)
                            break;
                        PerformAction(LivingEntityAction.WALK_LEFT, 1000, 4000);
                        break;
                    case 2:
                        if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT)
                            break;
                        PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 4000);
                        break;
                }
                
                
                return;
            } 


        }

        protected override void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            //Reset this time since we are obviously hostile.
            _timeSinceLastSeenTarget = 0;
            // Reset on every angry update, so the last-seen clock never ages while angry.
            _timeAtLastSeenTarget = DateTime.Now;
            if (Target == null)
            {
                // After losing the target, it waits out the delay before going idle and disabling
                // collisions.
                if (_curUpdateDelayAccumulatorMS >= _curUpdateDelayMS)
                {
                    //Lost the Target
                    this.CollisionsEnabled = false;
                    this.AIState = AIState.IDLE;
                }
                return;

            }
            // No decisions while an attack clip plays or the animation player is transitioning, so
            // swings are not cut short.
            if (_animationPlayer.CurrentAnimation == "melee_light" || 
                _animationPlayer.CurrentAnimation == "melee_heavy" ||
                _animationPlayer.Transitioning)
                return;


            if (_animationPlayer.CurrentAnimation == "land" && !_animationPlayer.Transitioning)
            {
                // A finished landing forces an immediate decision.
                _curUpdateDelayAccumulatorMS = _curUpdateDelayMS;
            }
            if (GeomUtils.isWithin(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y, MELEE_ENGAGE_RANGE))
            {
                // Being in range also forces an immediate decision, so melee starts without delay.
                _curUpdateDelayAccumulatorMS = _curUpdateDelayMS;
            }

            if (_curUpdateDelayAccumulatorMS >= _curUpdateDelayMS)
            {
                _curUpdateDelayAccumulatorMS = 0;
                bool attackSet = false;

                if (!attackSet && GeomUtils.isWithin(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y, MELEE_ENGAGE_RANGE))
                {
                    // Light and heavy have equal odds; ties in X face right.
                    switch (MathUtils.random.Next(2))
                    {
                        case 0:
                            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
                            {
                                PerformAction(LivingEntityAction.LIGHT_MELEE_LEFT,900,900);
                            }
                            else
                            {
                                PerformAction(LivingEntityAction.LIGHT_MELEE_RIGHT, 900, 900);
                            }
                            break;
                        case 1:
                            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
                            {
                                PerformAction(LivingEntityAction.HEAVY_MELEE_LEFT, 900, 900);
                            }
                            else
                            {
                                PerformAction(LivingEntityAction.HEAVY_MELEE_RIGHT, 900, 900);
                            }

                            break;
                    }
                    attackSet = true;
                }

                // Out of range: runs toward the target's side by X.
                if (!attackSet)
                {
                    if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
                    {
                        PerformAction(LivingEntityAction.RUN_LEFT, 250, 500);
                    }
                    else
                    {
                        PerformAction(LivingEntityAction.RUN_RIGHT, 250, 500);
                    }
                }
            }
        }



        #endregion
        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
        }
    }
}
