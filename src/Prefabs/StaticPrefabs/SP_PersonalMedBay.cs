/*
 * A powered medical bay that a player walks into, which closes, heals and reopens through chained
 * animations. Right-clicking it while idle sends the local player toward it; Reached mounts that
 * player, blocks standing and starts a 3000 ms countdown. Update runs that countdown into the
 * "close" state, and KeyframeTriggerEvent advances close → heal → open → idle as each animation
 * completes, applying the heal and finally releasing the player. Only the host checks power
 * against ENERGY_COST, switching between "unpowered" and "idle"; while unpowered, Update clears
 * the mounted player and all timers each frame.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Network;
using SignsOfLife.Particles;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_PersonalMedBay : RiggedStaticPrefab
    {
        /// <summary>
        /// Allocated once and shared by every instance; it is passed unchanged to the base
        /// constructor.
        /// </summary>
        private static int[,] _tileData = new int[3, 6];

        /// <summary>
        /// Milliseconds left between the player being mounted and the bay closing; 0 means no
        /// countdown is running.
        /// </summary>
        private int _timeToActivate;

        private int _pIDHeal;
        /// <summary>
        /// Milliseconds of heal particles still to emit, set to 2500 when the heal animation
        /// starts.
        /// </summary>
        private int _particleTime;
        /// <summary>
        /// The mounted player; it stays assigned after the cycle ends until a new player arrives or
        /// the unpowered reset clears it.
        /// </summary>
        private PlayerEntity _curHealingPlayer;
        /// <summary>
        /// True from the end of the countdown until the open animation completes; while true, Draw
        /// renders the player itself.
        /// </summary>
        private bool _covering;
        /// <summary>
        /// Stored energy the socket must report, together with a powered GUMP, for the host to keep
        /// the bay out of "unpowered".
        /// </summary>
        public static float ENERGY_COST = 500;

        public SP_PersonalMedBay()
            : base(
                "Personal Med Bay",
                _tileData,
                StaticPrefabType.PERSONAL_MED_BAY
            )
        {
            AnimationPlayer.AddAnimation("idle", ContentHandler.GetAnimation(@"Animations/Prefabs/StaticPrefabs/PersonalMedBay/personal_med_bay_default"));
            AnimationPlayer.AddAnimation("open", ContentHandler.GetAnimation(@"Animations/Prefabs/StaticPrefabs/PersonalMedBay/personal_med_bay_open"));
            AnimationPlayer.AddAnimation("heal", ContentHandler.GetAnimation(@"Animations/Prefabs/StaticPrefabs/PersonalMedBay/personal_med_bay_heal"));
            AnimationPlayer.AddAnimation("close", ContentHandler.GetAnimation(@"Animations/Prefabs/StaticPrefabs/PersonalMedBay/personal_med_bay_close"));
            AnimationPlayer.StartAnimation("idle");
            State = "idle";

            _animationOffset.X = 96;
            _animationOffset.Y = 54;

            UseAnimationOffsetLeft = new Vector2(76, 0f);
            UseAnimationOffsetRight = new Vector2(76, 0f);

            _cutOutBounds = true;
            _density = 128;

            // One particle ID is reserved per bay, so the per-frame trigger in Update keeps
            // addressing the same persistent effect.
            _pIDHeal = ParticleHandler.GetNextParticleID();

            HasCursorOverride = true;
            Description = "That is a personal medical bay. It will heal you if you climb inside.";
            CodexCategory = "Human Technology";

            // The socket rides on the named rig part and is used later by Update, both Draw paths
            // and RightClicked.
            Pin(new PinnedPowerSocket(this), "personal_med_bay_batteryCompartment");
            _pinnedPowerSocket.PowerDisplayRectOffset = new Rectangle(171, 59, 6, 24);
        }

        public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint)
        {
            // Any cursor the base class reports takes priority; the bay's own shape is tested only
            // when the base returns NULL.
            CursorType baseResult = base.GetCursorOverrideAtPoint(globalPoint);

            if (baseResult != CursorType.NULL)
                return baseResult;

            // The cheap bounds test runs first, so the slow precise test only sees points already
            // inside the bounds.
            if (IsWithinSimpleBounds(globalPoint) && IsAtPointPreciseSlow(globalPoint))
                return CursorType.USE;

            return CursorType.NULL;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            _pinnedPowerSocket.PowerDisplayRectOffset = new Rectangle(171, 69, 6, 24);

            // Only the host evaluates power; any other state, including mid-cycle ones, drops to
            // "unpowered" when either check fails.
            if (NetworkUtils.IsHost)
            {
                if (State == "unpowered")
                {
                    if (_pinnedPowerSocket.HasPower(ENERGY_COST) && _pinnedPowerSocket.PowerSocketGUMP.Powered())
                    {
                        SetState("idle");
                    }
                }
                else if ((!_pinnedPowerSocket.HasPower(ENERGY_COST) || !_pinnedPowerSocket.PowerSocketGUMP.Powered()))
                {
                    SetState("unpowered");
                }
            }
            // This reset releases any mounted player and clears every timer, so the cycle cannot
            // finish while unpowered. The bay shows its idle animation but stays "unpowered".
            if (State == "unpowered")
            {
                if (_curHealingPlayer != null)
                    _curHealingPlayer.BlockStand = false;
                _curHealingPlayer = null;

                if(_animationPlayer.CurrentAnimation != "idle")
                    AnimationPlayer.StartAnimation("idle"); 

                _timeToActivate = 0;
                _particleTime = 0;
                _covering = false;
                return;
            }

            // Counts down by frame time; at 16 ms per frame, 3000 ms reaches zero after 188
            // updates, and the clamp to 0 makes the close step fire only once.
            if (_timeToActivate > 0)
            {
                _timeToActivate -= gameTime.ElapsedGameTime.Milliseconds;
                if (_timeToActivate <= 0)
                {
                    _timeToActivate = 0;
                    SetState("close");
                    _covering = true;
                }
            }

            // Particles are re-triggered on every frame while time remains, including the frame on
            // which the timer reaches zero.
            if (_particleTime > 0)
            {
                _particleTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (_particleTime < 0)
                    _particleTime = 0;

                ParticleHandler.TriggerManagedPersistent(_pIDHeal, "ParticleEffects/personal_med_bay_heal", Position + new Vector2(95, 50), ParticleDepth.OVER_LIGHTING);
            }
        }

        public override void Reached(Entity entity)
        {
            // Non-player entities are ignored; a player is mounted and the bay closes 3000 ms
            // later via Update.
            if (entity is PlayerEntity)
            {
                PlayerEntity player = (PlayerEntity)entity;
                player.MountStaticPrefab(this, "getInMedBay", false, 1500);

                _curHealingPlayer = player;
                _timeToActivate = 3000;

                if (_curHealingPlayer != null)
                {
                    _curHealingPlayer.BlockStand = true;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
        {
            // While covered, the player is drawn before the bay and its own next draw is skipped,
            // so the bay sprite drawn afterwards lies on top of it.
            if (_covering && _curHealingPlayer != null)
            {
                _curHealingPlayer.DrawInWorld(spriteBatch);
                _curHealingPlayer._skipNextDraw = true;
            }

            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, _scissorRasterizerState, null, transformMatrix);
            // The current scissor rectangle is saved so it can be restored after HandleScissorRect
            // narrows it.
            Rectangle scissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;

            if (_cutOutBounds)
                HandleScissorRect(spriteBatch);

            _pinnedPowerSocket.DrawUnder(spriteBatch);

            _animationPlayer.Draw(ref spriteBatch, Color.White,
            new Vector2(Position.X + _animationOffset.X, Position.Y + _animationOffset.Y));

            _pinnedPowerSocket.Draw(spriteBatch);

            if (_cutOutBounds)
                spriteBatch.GraphicsDevice.ScissorRectangle = scissorRect;

            spriteBatch.End();
        }

        /// <summary>
        /// A plain tinted draw at a given screen position, with no scissoring, socket or covered
        /// player.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY, Color color, Matrix transformMatrix)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);
            _animationPlayer.Draw(ref spriteBatch, color, new Vector2(screenX + _animationOffset.X, screenY + _animationOffset.Y));
            spriteBatch.End();
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            // State is set before the switch and before the base call; names without a case, such
            // as "unpowered", change State but not the animation, which is why Update starts
            // "idle" itself.
            State = state;
            switch (state)
            {
                case "idle":
                    AnimationPlayer.StartAnimation("idle");
                    break;
                case "close":
                    AnimationPlayer.StartAnimation("close");
                    break;
                case "heal":
                    AnimationPlayer.StartAnimation("heal");
                    break;
                case "open":
                    AnimationPlayer.StartAnimation("open");
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Each completed animation starts the next one; closing completes into a 2500 ms heal
            // with matching particle time, and opening completes into idle, uncovering and freeing
            // the player.
            if (e.TriggerString == "animationComplete")
            {
                if (_animationPlayer.CurrentAnimation == "close")
                {
                    SetState("heal");
                    _particleTime = 2500;
                    if (_curHealingPlayer != null)
                    {
                        StatusEffect statusEffect = StatusEffect.GetStatusEffectByType(
                            StatusEffectType.HEAL_OVER_TIME, _curHealingPlayer, 2500, 50);
                        // The bay emits its own heal particles from Update, so the effect's
                        // particles are turned off.
                        statusEffect.ShowParticles = false;
                        _curHealingPlayer.AddStatusEffect(statusEffect);
                    }
                }
                else if (_animationPlayer.CurrentAnimation == "heal")
                {
                    SetState("open");
                }
                else if (_animationPlayer.CurrentAnimation == "open")
                {
                    SetState("idle");
                    _covering = false;
                    if (_curHealingPlayer != null)
                        _curHealingPlayer.BlockStand = false;
                }
            }
        }

        public override void RightClicked(float globalMouseX, float globalMouseY)
        {
            // A click on the power socket is routed to it and never also starts a use of the bay.
            if (_pinnedPowerSocket != null && _pinnedPowerSocket.IsAtPoint(new Vector2(globalMouseX, globalMouseY)))
            {
                _pinnedPowerSocket.Interact();
                return;
            }
            
            // The bay can be entered only from "idle"; the local player is sent toward it and any
            // held item is holstered.
            if (State == "idle")
            {
                SpaceGame._playerEntity.MoveToStaticPrefab(this);
                if (SpaceGame._playerEntity.HeldItem != null)
                    SpaceGame._playerEntity.holster();
            }

        }
    }
}
