/*
 * Defines a burrowing ground mob that lies in wait underground and springs out at nearby
 * objectionable targets. Construction rolls walk and run speeds for each instance and adds a foot
 * collision point, InitializeDrops rolls its loot, and AddAnimations registers the clips that
 * PerformActionHelper plays. UpdateAI_Hibernating watches for a target while the mob is grounded.
 * On finding one, it jumps out, sprays tile particles and switches to ANGRY. PerformActionHelper
 * then handles kicks, fleeing and burrowing, and burrowing returns the AI to HIBERNATING.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Demina;

using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.UI;
using SignsOfLife.Tiles;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities
{
    class Duglette : DugletteBase
    {
        private static float RUN_SPEED = 1.0f;
        private static float WALK_SPEED = 0.35f;

        private bool _targetDamaged;
        
        private float _checkTargetDelay = 1000;
        private float _checkTargetTime;
        private bool _seeingObjectionableTarget;
        private int _timeSinceSeenObjectionableTargetMS;

        public Duglette() : base("Duglette", 30, 40, 9)
        {
            _livingEntityType = LivingEntityType.DUGLETTE;

            // Each instance scales its speeds by a random factor in [0.7, 1.3). For example,
            // NextDouble 0.5 gives 1.0, so walk is 0.35 and run is 1.0; NextDouble 0 gives 0.7, so
            // walk is 0.245.
            _walkSpeed = WALK_SPEED * (float)(0.7 + MathUtils.random.NextDouble() * 0.6);
            _runSpeed = RUN_SPEED * (float)(0.7 + MathUtils.random.NextDouble() * 0.6);
            _speed = WALK_SPEED;

            JumpHeight = 6f;

            _animationOffsetX = 15;
            _animationOffsetY = 11;
            
            // Puts the eye point at the horizontal centre, 20 units above the vertical centre.
            EyeOffset = new Vector2(Width / 2, Height / 2 - 20);

            ViewRange = 1000;

            // Adds a collision point on the duglette_foot bone, at zero offset from its texture.
            BoneCollisionPoint foot = new BoneCollisionPoint();

            foot.BoneName = "duglette_foot";
            foot.CollisionPointTextureOffset = new Vector2(0, 0);

            BoneCollisionPoints.Add(foot);
        }

        protected override void InitializeDrops()
        {
            base.InitializeDrops();

            // Exactly one meat drop is picked: choice meat with probability 0.25, otherwise red
            // meat. Hide is added in both cases.
            if(MathUtils.random.NextDouble() < 0.25)
            {
                AddDrop(InventoryItemType.RAW_CHOICE_MEAT, 1, 1, 1);
            }
            else
            {
                AddDrop(InventoryItemType.RAW_RED_MEAT, 0, 1, 1);
            }

            AddDrop(InventoryItemType.HIDE, 0, 1, 1);
        }
        
        /// <summary>
        /// The keys registered here are the ones PerformActionHelper plays, such as idle, kick,
        /// run, underground and burrow.
        /// </summary>
        protected override void AddAnimations()
        {
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_default"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_walk"));
            AddAnimation("run", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_run"));
            AddAnimation("jump", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_jump"));
            AddAnimation("kick", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_kickobject"));
            AddAnimation("underground", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_underground"));
            AddAnimation("burrow", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_burrow"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_death_standard"));
            AddAnimation("dieUnderground", ContentHandler.GetAnimation("Animations/Mobs/Duglette/duglette_death_underground"));
        }

        protected override void UpdateAI_Hibernating(GameTime gameTime, Map map)
        {
            // Targets are only checked while the mob stands on ground.
            if (!IsOnGround())
            {
                return;
            }
            
            if (_timeSinceSetOrClearAIState < MIN_TIME_SINCE_SETORCLEAR_AISTATE)
            {
                return;
            }
                
            _timeSinceSetOrClearAIState = 0;
            // After each check, the wait before the next one is re-rolled to between 2000 and 2999
            // ms, because Random.Next excludes its upper bound.
            MIN_TIME_SINCE_SETORCLEAR_AISTATE = MathUtils.random.Next(2000, 3000);

            var target = FindClosestObjectionableTarget(CurGlobalCenter, ViewRange, PlayerAggroRadius, map, true);

            if (target != null)
            {
                PerformAction(LivingEntityAction.JUMP);
                
                // Samples a point 8 units below the feet, and the spray is skipped when that tile
                // is air.
                Vector2 particlePoint = CurGlobalCenter + new Vector2(0, Height / 2 + 8);
                Tile tile = map.GetTileAtPoint(particlePoint);

                if(!tile.IsAir())
                {
                    TileHandler.PlaySprayTileParticle(tile, particlePoint);
                }
                
                AIState = AIState.ANGRY;
                Target = target;
                _targetDamaged = false;
                
                // The timer ends equal to the minimum, so the next throttled AI check can run at
                // once instead of waiting out a full interval.
                _timeSinceSetOrClearAIState = 0;
                _timeSinceSetOrClearAIState = MIN_TIME_SINCE_SETORCLEAR_AISTATE;
            }
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // Every action resets the AI-state timer and clears _burrowing before the switch; only
            // BURROW sets it again.
            _timeSinceSetOrClearAIState = 0;
            
            _burrowing = false;

            switch(livingEntityAction)
            {
                // Attacks face the target side, stop walking, keep idle looping under a single
                // kick, and return without calling the base helper.
                case LivingEntityAction.ATTACK_LEFT:
                    Direction = -1;
                    IsFlipped = false;

                    isMoving = false;
                    PlayPersistentAnimation("idle", 0.25f);
                    PlayAnimationOnce("kick", 0.25f, 1, null, true);
                    return;

                case LivingEntityAction.ATTACK_RIGHT:
                    Direction = 1;
                    // IsFlipped true pairs with facing right, and false with facing left.
                    IsFlipped = true;

                    isMoving = false;
                    PlayPersistentAnimation("idle", 0.25f);
                    PlayAnimationOnce("kick", 0.25f, 1, null, true);
                    return;

                case LivingEntityAction.FLEE:
                    AIState = AIState.FLEEING;

                    // Fleeing turns collisions off, reverses facing and uses this instance's
                    // rolled run speed. The run clip is restarted only when it is not already the
                    // current animation.
                    CollisionsEnabled = false;

                    Direction = -Direction;
                    IsFlipped = !IsFlipped;

                    isMoving = true;
                    if (_animationPlayer.CurrentAnimation != "run")
                    {
                        PlayPersistentAnimation("run", 0.25f);
                    }

                    _speed = _runSpeed;
                    return;

                // BURROW breaks instead of returning, so the base helper also runs for it, as it
                // does for any action not matched here.
                case LivingEntityAction.BURROW:
                    _burrowing = true;

                    AIState = AIState.HIBERNATING;

                    isMoving = false;
                    PlayPersistentAnimation("underground", 0.25f);
                    PlayAnimationOnce("burrow", 0.25f, 1, null, true);
                    break;
            }
            
            base.PerformActionHelper(livingEntityAction);
        }
    }
}
