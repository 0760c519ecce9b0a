/*
 * Serves as the base for rolling bots whose AI is a small state machine. SPAWNED waits for ground,
 * IDLE rolls at random and searches for targets, and ANGRY deploys the turret, then retracts it
 * when the target is gone. Update advances the body and turret animation players on every peer,
 * but the AI runs only on the host. Actions pass through PerformActionHelper, which sets the
 * _rolling, _deploying and _retracting flags that the AI states check; _retracting is cleared by a
 * retract completion keyframe. Turret rigs are drawn after the body, each placed on a bone of the
 * bot or of the rig it hangs from.
 */
using System;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A rolling test bot. It rolls about until it sees a target, then stops and deploys the
    /// turret on its back (the base rig, plus a top rig on the stalk for gun bots); the subclass
    /// fights from there and the turret retracts once the target is gone. Hacked bots (from a
    /// hacked iris port) fight the creatures instead of the players.
    /// </summary>
    abstract class TestBot : RiggedMob
    {
        public AnimationPlayer _turretBaseAnimationPlayer;
        public AnimationPlayer _turretTopAnimationPlayer;
        protected AdditionalRig _turretBaseRig;
        protected AdditionalRig _turretTopRig;
        protected string _stalkName;
        protected string _topLeftHemiBoneName = "bot_hemi_nw";
        protected string _topRightHemiBoneName = "bot_hemi_ne";

        protected bool _deploying;
        protected bool _retracting;
        protected bool _rolling;
        protected bool _hacked;
        protected int _timeSinceLastJump;
        protected int _maxTimeSinceLastJump = 1000;
        /// <summary>
        /// Adds up milliseconds spent moving with almost no horizontal speed, and resets to zero
        /// whenever a left or right roll starts.
        /// </summary>
        protected int _stuckCounter;
        protected const int _MAX_STUCK = 1000;
        /// <summary>
        /// A random 0 to 99, fixed at construction, so bots of the same kind differ from one
        /// another.
        /// </summary>
        protected float _randDistBuffer;
        protected int _maxShotDelay = 1000;
        protected int _reloadTimeMS = 2000;
        protected int _clipSize = 1;

        private const string _animationFolder = "Animations/Mobs/TestBot/bot_";

        public TestBot(string name, int width, int height, float jumpHeight)
            : base(name, width, height, jumpHeight)
        {
            AddAnimation("idle", ContentHandler.GetAnimation(_animationFolder + "idle"));
            AddAnimation("walk", ContentHandler.GetAnimation(_animationFolder + "roll"));
            AddAnimation("deploy", ContentHandler.GetAnimation(_animationFolder + "deploy"));
            AddAnimation("retract", ContentHandler.GetAnimation(_animationFolder + "retract"));
            AddAnimation("die", ContentHandler.GetAnimation(_animationFolder + "die"));
            StartAnimation("idle");
            PlayPersistentAnimation("idle", _defaultTransitionTime);

            // Shifting by half the width and the full height moves the drawing origin to the
            // bottom centre of the bounds; for example, a 40 by 30 bot adds 20 and 30.
            _animationOffsetX += width / 2;
            _animationOffsetY += height;
            fp = 0.5f;
            _speed = fp;
            ViewRange = 800f;
            HostileToPlayer = true;
            _randDistBuffer = MathUtils.random.Next(0, 100);
            BoundingRadiusRough = 128;
        }

        /// <summary>A hacked bot turns on the creatures and leaves players be.</summary>
        public void SetHacked(bool hacked)
        {
            _hacked = hacked;
            // Hostility toward players is the inverse of the hacked flag; UpdateAI_Idle also swaps
            // FindTarget's two flags with it.
            HostileToPlayer = !hacked;
        }

        /// <summary>
        /// Empty by default; subclasses override these two hooks to act on turret rig keyframes.
        /// </summary>
        protected virtual void TurretBaseKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
        }

        protected virtual void TurretTopKeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);
            // When a "retract" on the body player completes, _retracting is cleared and the body
            // goes idle, which lets the idle and angry states act again.
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "retract")
            {
                _retracting = false;
                _animationPlayer.TransitionToAnimation("idle", _defaultTransitionTime);
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // The turret players advance before the Dying check, so their animations keep playing
            // during death; the null checks cover bots without a turret rig.
            _turretBaseAnimationPlayer?.Update(gameTime);
            _turretTopAnimationPlayer?.Update(gameTime);

            if (Dying)
                return;

            _timeSinceLastJump += gameTime.ElapsedGameTime.Milliseconds;
            // Any speed under 0.05 counts as stuck; for example, two 16 ms frames pushing against
            // a wall add 32.
            if (isMoving && Math.Abs(VelX) < 0.05f)
                _stuckCounter += gameTime.ElapsedGameTime.Milliseconds;

            UpdateAwareness(gameTime);
            UpdateMelee(gameTime);
            UpdateAll(gameTime, map);

            // Every peer animates and runs awareness and melee, but AI decisions are made only on
            // the host, and not at all while PooBrain is set.
            if (NetworkUtils.IsHost && !PooBrain)
                UpdateWithAI(gameTime);
        }

        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);

            switch (AIState)
            {
                case AIState.SPAWNED:
                    // Stays SPAWNED until it lands, so a bot dropped in does not search or roll in
                    // mid-air.
                    if (IsOnGround())
                        AIState = AIState.IDLE;
                    break;
                case AIState.IDLE:
                    UpdateAI_Idle(gameTime, _map);
                    break;
                case AIState.ANGRY:
                    UpdateAI_Angry(gameTime, _map);
                    break;
            }
        }

        /// <summary>Rolls about; a target in sight makes it stop and deploy.</summary>
        protected virtual void UpdateAI_Idle(GameTime gameTime, Map map)
        {
            // No target search and no new roll while a deploy or retract is under way.
            if (_retracting || _deploying)
                return;

            // The search runs only once the counter has reached _checkForTargetTime, and the
            // counter restarts from zero.
            if (_curCheckForTargetTime >= _checkForTargetTime)
            {
                _curCheckForTargetTime = 0;
                // The two flags are swapped for hacked bots, which is how they pick creatures
                // instead of players.
                Target = FindTarget(ViewRange, !_hacked, _hacked);
                if (Target != null)
                {
                    AIState = AIState.ANGRY;
                    PerformAction(LivingEntityAction.DEPLOY, 1000, 1000);
                    // Returning here keeps the same tick from also starting a random roll.
                    return;
                }
            }

            if (fn >= fm)
            {
                // Below 0.4 the bot idles (40%), from 0.4 to 0.7 it rolls left (30%), and
                // otherwise right; with left blocked, a roll such as 0.55 falls through to right,
                // and with both sides blocked nothing new starts.
                double roll = MathUtils.random.NextDouble();
                if (roll < 0.4)
                    PerformAction(LivingEntityAction.IDLE, 1000, 3000);
                else if (roll < 0.7 && _canMoveLeft)
                    PerformAction(LivingEntityAction.WALK_LEFT, 1000, 3000);
                else if (_canMoveRight)
                    PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 3000);
            }
        }

        /// <summary>Retracts and calms down once the target is gone; subclasses fight.</summary>
        protected virtual void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            // The turret retracts only once the target is gone and no deploy or retract is
            // flagged; while a target exists, subclasses do the fighting.
            if (Target == null && !_deploying && !_retracting)
            {
                PerformAction(LivingEntityAction.RETRACT);
                // Switching to IDLE at once is harmless, since UpdateAI_Idle waits while
                // _retracting is set.
                AIState = AIState.IDLE;
            }
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.DEPLOY:
                    // The bot stops rolling so the turret deploys in place.
                    isMoving = false;
                    _rolling = false;
                    _deploying = true;
                    _animationPlayer.TransitionToAnimation("deploy", _defaultTransitionTime);
                    _turretBaseAnimationPlayer?.TransitionToAnimation("deploy", _defaultTransitionTime);
                    break;
                case LivingEntityAction.RETRACT:
                    isMoving = false;
                    _retracting = true;
                    _deploying = false;
                    // Clearing _deploying lets a retract take over from a deploy; only the turret
                    // base player is sent to "retract" here.
                    _turretBaseAnimationPlayer?.TransitionToAnimation("retract", _defaultTransitionTime);
                    break;
                case LivingEntityAction.POP:
                    isMoving = false;
                    if (NetworkUtils.IsHost)
                    {
                        // A zero or negative ExplosionPower or ExplosionRange falls back to 50 and
                        // 3; only the host creates the explosion.
                        _map.BetterExplosion(CurGlobalCenter, ExplosionPower > 0f ? ExplosionPower : 50f, ExplosionRange > 0f ? ExplosionRange : 3f, false, true, this);
                    }
                    // Health is zeroed before the base handles DIE, so a pop kills the bot
                    // whatever health it had.
                    Health = 0f;
                    base.PerformActionHelper(LivingEntityAction.DIE);
                    break;
                case LivingEntityAction.WALK_LEFT:
                case LivingEntityAction.WALK_RIGHT:
                    _rolling = true;
                    // Each new roll starts with a clean stuck count.
                    _stuckCounter = 0;
                    base.PerformActionHelper(livingEntityAction);
                    break;
                case LivingEntityAction.IDLE:
                    _rolling = false;
                    base.PerformActionHelper(livingEntityAction);
                    break;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            // DIE is performed here only if the base StartDeath did not already leave the bot
            // dying.
            if (!Dying)
                PerformAction(LivingEntityAction.DIE, 0, 0);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            // A dead bot draws no turrets.
            if (IsDead)
                return;
            // The turrets get their own batch with the camera transform, begun after the body has
            // drawn.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            // The map's loop offset for this bot keeps the turrets lined up with the body; without
            // a map the offset is zero.
            DrawTurrets(spriteBatch, _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f);
            spriteBatch.End();
        }

        /// <summary>Draws the bot inside a batch already begun (the iris port holds it there).</summary>
        public void DrawInSpriteBatch(SpriteBatch spriteBatch)
        {
            // The body is drawn only when an animation has been set.
            if (!string.IsNullOrEmpty(_animationPlayer.CurrentAnimation))
            {
                _animationPlayer.Draw(ref spriteBatch, _drawColor, new Vector2(X + _animationOffsetX, Y + _animationOffsetY));
            }
            // No loop offset is applied here; the caller's batch transform positions everything.
            DrawTurrets(spriteBatch, 0f);
        }

        private void DrawTurrets(SpriteBatch spriteBatch, float offsetX)
        {
            // The base rig is drawn before the top rig so the top overlaps it.
            DrawTurretRig(spriteBatch, _turretBaseRig, offsetX);
            DrawTurretRig(spriteBatch, _turretTopRig, offsetX);
        }

        private void DrawTurretRig(SpriteBatch spriteBatch, AdditionalRig rig, float offsetX)
        {
            if (rig == null || string.IsNullOrEmpty(rig.MyAnimationPlayer.CurrentAnimation))
                return;
            AdditionalRig parent = rig.AttachedAdditionalRig;
            // A rig attached to another rig is placed at that rig's _stalkName bone; otherwise it
            // sits on the bot's own "bot_base" bone.
            Vector2 origin = parent != null ? parent.GetGlobalBonePosition(_stalkName, Vector2.Zero) : GetGlobalBonePosition("bot_base", Vector2.Zero);
            rig.MyAnimationPlayer.Draw(ref spriteBatch, _drawColor, origin + new Vector2(offsetX, 0f), rig.GetRotation());
        }
    }
}
