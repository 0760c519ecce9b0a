/*
 * Defines a stationary mob that hangs in FLYING movement state. Unless PooBrain is set, each time
 * fn reaches fm it plays a drip animation whose triggerFX keyframe fires a NectarGrubSpit upward.
 * Finishing the drip returns it to the persistent idle animation, and damage plays a flinch that
 * later resumes idle. Drop kills it and switches it to NORMAL movement so the end of the death
 * animation can mark it dead.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// Mob that hangs from the ceiling and drips nectar.
    /// </summary>
    class NectarGrub : RiggedMob
    {
        #region Constructors

        public NectarGrub()
            : base("Nectar Grub", 20, 120, 0f)
        {
            _livingEntityType = LivingEntityType.NECTAR_GRUB;

            #region Initialize animations

            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/NectarGrub/nectar_grub_idle"));
            AddAnimation("drip", ContentHandler.GetAnimation("Animations/Mobs/NectarGrub/nectar_grub_drip"));
            AddAnimation("flinch", ContentHandler.GetAnimation("Animations/Mobs/NectarGrub/nectar_grub_flinch"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/NectarGrub/nectar_grub_death"));

            StartAnimation("idle");
            // Idle is also made persistent so ContinuePersistentAnimation can return to it after a
            // flinch.
            PlayPersistentAnimation("idle", 0.25f);

            #endregion

            BestiaryFlip = true;

            _animationOffsetX += 10;
            _animationOffsetY += 60;

            BloodColor = new Color(190, 255, 255);

            // Starts hanging, which keeps the end of the death animation from marking it dead
            // until Drop changes the movement state.
            Hang();

            BoundingRadiusRough = 200;
            ViewRange = 1600;
            SetBestiaryScale(1f);
            SetBestiaryOffset(-130, 0);
        }

        #endregion

        #region Event handlers

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "animationComplete")
            {
                #region Animation complete

                if (_animationPlayer.CurrentAnimation == "drip")
                {
                    // Clients connected to a remote server do not pick the follow-up idle action
                    // themselves.
                    if (!NetworkUtils.IsConnectedToRemoteServer)
                    {
                        PerformAction(LivingEntityAction.IDLE, 4000, 4000);
                    }
                }
                else if (_animationPlayer.CurrentAnimation == "die")
                {
                    // A dying grub is marked dead only in NORMAL movement, after Drop; while still
                    // hanging in FLYING state it is not marked dead here.
                    if (MovementState == MovementState.NORMAL)
                    {
                        IsDead = true;
                    }
                }

                #endregion
            }
            else if (e.TriggerString == "triggerFX")
            {
                Vector2 nectar_pos = GetGlobalBonePosition("nectar_grub_nectar", Vector2.Zero);
                // The spit starts at the nectar bone, aimed at -π/2, and can hurt other mobs.
                NectarGrubSpit grubSpit = new NectarGrubSpit(nectar_pos.X, nectar_pos.Y, 13, 23, -(float)Math.PI / 2, this, 1f);
                grubSpit.HarmsMobs = true;

                EntityHandler.AddBottomProjectile(_map, grubSpit);
            }
        }
        #endregion

        #region Update and draw methods

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // During every animation transition, the nectar bone is forced to a scale of 0.2.
            if (_animationPlayer.Transitioning)
            {
                // We perform hacking here!
                _animationPlayer.BoneTransformations[_animationPlayer.GetBoneTransformIndex("nectar_grub_nectar")].Scale = new Vector2(0.2f, 0.2f);
            }

            Vector2 nectar_pos = GetGlobalBonePosition("nectar_grub_antennae_2", Vector2.Zero);

            // Lighting is updated before the Dying check, so the glow remains while the grub dies.
            map.NaiveLightRadiusDynamic(nectar_pos, 2);

            if (Dying)
            {
                return;
            }

            #region AI

            if (!PooBrain)
            {
                UpdateWithAI(gameTime, map);
            }

            UpdateAll(gameTime, map);
            #endregion
        }

        private void UpdateWithAI(GameTime gameTime, Map map)
        {
            // Each time fn reaches fm, fn is reset and another drip starts.
            if (fn >= fm)
            {
                fn = 0;

                PerformAction(LivingEntityAction.DRIP, 4000, 4000);
            }
        }

        private void UpdateAll(GameTime gameTime, Map map)
        {
            // Once the flinch transition has finished, the persistent idle animation resumes.
            if (!_animationPlayer.Transitioning)
            {
                if (_animationPlayer.CurrentAnimation == "flinch")
                {
                    ContinuePersistentAnimation();
                }
            }
        }
        #endregion

        #region Action methods

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                #region Idle

                case LivingEntityAction.IDLE:
                    PlayPersistentAnimation("idle", 0.25f);
                    break;

                #endregion

                #region Drip

                case LivingEntityAction.DRIP:
                    PlayAnimationOnce("drip", 0.25f, 1f, null, true);
                    break;

                #endregion

                #region Die

                case LivingEntityAction.DIE:
                    _animationPlayer.TransitionToAnimation("die", 0.25f);
                    // Dying clears every attached entity and its bone mapping.
                    _attachedDynamicEntities.Clear();
                    _attachedDynamicEntityBoneDict.Clear();
                    isMoving = false;
                    break;

                #endregion

                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        /// <summary>
        /// Hang from the ceiling.
        /// </summary>
        public void Hang()
        {
            MovementState = MovementState.FLYING;
        }

        /// <summary>
        /// Fall from the ceiling.
        /// </summary>
        public void Drop()
        {
            // A living grub is killed by zeroing Health and starting death; velocity is zeroed and
            // movement set to NORMAL in every case.
            if (!Dying)
            {
                Health = 0;
                StartDeath();
            }

            VelX = 0;
            VelY = 0;
            MovementState = MovementState.NORMAL;
        }

        /// <summary>
        /// Starts a flinch only when the grub is alive, not mid-transition and not already
        /// flinching, so repeated hits do not restart it.
        /// </summary>
        public override void Damaged(float damage, Vector2 collisionPoint, Bone bone)
        {
            if (!Dying)
            {
                if (!_animationPlayer.Transitioning && _animationPlayer.CurrentAnimation != "flinch")
                {
                    _animationPlayer.TransitionToAnimation("flinch", 0.15f);
                }
            }
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
        #endregion
    }
}
