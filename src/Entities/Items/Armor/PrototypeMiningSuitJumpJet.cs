/*
 * A back-armor jetpack driven entirely by UpdateEquipped, called each frame. Landing refills a
 * per-jump thrust timer; holding space while airborne and falling starts thrust and a one-shot
 * flare. Each active frame drains energy and timer, pushes VelY upward, brightens a dynamic light,
 * switches to the jetpackThrust animation and emits particles under the ID reserved in the
 * constructor. A spent timer locks thrust out until landing; energy at or below zero keeps it off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Particles;
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PrototypeMiningSuitJumpJet : BackArmor
    {
        #region Fields

        private static string _textureName = "vintage_mining_back", _femaleTextureName = "vintage_mining_back_female";
        /// <summary>
        /// Taken off VelY once per active frame, not scaled by frame time.
        /// </summary>
        private float _jetpackAccel = 0.8f;
        /// <summary>
        /// _lightPercent runs 0 to 1; at 3 per second it reaches full in about 333 ms.
        /// </summary>
        private float _lightPercent,
                                  _lightPercentAccelPerSecond = 3f,
                                  _maxLightRange = 3f;
        private int _pID;
        private bool _recentlyUsed;
        public bool _active;
        /// <summary>
        /// Milliseconds of thrust left this jump; refilled to _maxTime (600) on the ground.
        /// </summary>
        private float _timeRemaining,
                                  _maxTime = 600;
        /// <summary>
        /// Set when the timer runs out and cleared only by ground contact.
        /// </summary>
        private bool _exaustedFuelForThisJump;
        private CompiledSpriteAnimation _jetAnim;
        /// <summary>
        /// Lets each press build one flare; re-armed when space is released or the player is
        /// disrupted.
        /// </summary>
        private bool _allowSpriteFX = true;
        #endregion Fields

        #region Constructors

        public PrototypeMiningSuitJumpJet() : base(_textureName, _femaleTextureName, "Prototype Mining Suit Jumpjet")
        {
            NewInventoryItemType = InventoryItemType.PROTOTYPE_MINING_SUIT_JUMPJET;
            _pID = ParticleHandler.GetNextParticleID();
        }
        #endregion Constructors

        #region Methods
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            base.equipPlayer(playerEntity, notifyNetwork);
            PrototypeMiningSuitTorso.CheckPlayerFullyEquipped(playerEntity);
        }

        public override void UpdateEquipped(GameTime gameTime, PlayerEntity playerEntity)
        {
            Vector2 emitPosition = DetermineJetpackEffectEmitPosition(playerEntity);

            // Ground contact refills the timer every frame, back to 600 ms however little was
            // left.
            if (playerEntity.IsOnGround())
            {
                _timeRemaining = _maxTime;
                _exaustedFuelForThisJump = false;
            }

            if (!_exaustedFuelForThisJump)
            {
                if (playerEntity.HoldingSpace && playerEntity.DisruptTime <= 0)
                {
                    // Thrust starts only while falling (positive VelY, since thrust subtracts from
                    // it); once on, it continues while rising because nothing here clears it.
                    if (!playerEntity.IsOnGround() && playerEntity.VelY > 0)
                    {
                        _active = true;

                        if (_allowSpriteFX)
                        {
                            _allowSpriteFX = false;
                            _jetAnim = new CompiledSpriteAnimation(Graphics._effectsTexture, 25);
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_4"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_3"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_2"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_1"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_0"));
                            _jetAnim.PlayOnce = true;
                            // The flare faces opposite the player and starts 12 px below and 12 px
                            // to the side of the emit point: +12 when the player is flipped, -12
                            // otherwise.
                            _jetAnim.IsFlipped = !playerEntity.IsFlipped;
                            if (playerEntity.IsFlipped)
                            {
                                _jetAnim.StartAt(emitPosition + new Vector2(12f, 12f));
                            }
                            else
                            {
                                _jetAnim.StartAt(emitPosition + new Vector2(-12f, 12f));
                            }
                        }
                    }
                }
                else
                {
                    _allowSpriteFX = true;
                    _active = false;
                }
            }

            // The flare follows the player each frame, centred on the emit point plus the same
            // offsets; e.g. a 24 px-wide frame with an unflipped player gets X = emit.X - 12 - 12.
            if (_jetAnim != null && _jetAnim.IsPlaying)
            {
                if (playerEntity.IsFlipped)
                {
                    _jetAnim.IsFlipped = !playerEntity.IsFlipped;
                    _jetAnim.SetPosition(new Vector2(emitPosition.X - _jetAnim.GetCurrentFrameBounds().Width / 2 + 12f, emitPosition.Y - _jetAnim.GetCurrentFrameBounds().Height / 2 + 12f));
                }
                else
                {
                    _jetAnim.IsFlipped = !playerEntity.IsFlipped;
                    _jetAnim.SetPosition(new Vector2(emitPosition.X - _jetAnim.GetCurrentFrameBounds().Width / 2 - 12f, emitPosition.Y - _jetAnim.GetCurrentFrameBounds().Height / 2 + 12f));
                }
            }

            // Checked after activation, so zero energy cancels a reactivation made earlier in the
            // same frame.
            if (playerEntity.Energy <= 0)
            {
                _active = false;
            }

            if (!_active)
            {
                return;
            }

            // Checked before this frame's deduction and without returning, so the frame that sets
            // the lockout still thrusts and drains once.
            if (_timeRemaining < 0)
            {
                _active = false;
                _exaustedFuelForThisJump = true;
            }

            playerEntity._playingOverrideAnimation = false;

            // 60 energy per second of thrust: a 16 ms frame costs 0.016 × 30 × 2 = 0.96.
            playerEntity.Energy -= ((float) (gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 30) * 2f;

            // Thrust up
            playerEntity.VelY -= _jetpackAccel;
            _timeRemaining -= (float) gameTime.ElapsedGameTime.TotalMilliseconds;

            _recentlyUsed = true;

            if (_lightPercent > 0 && !_recentlyUsed)
            {
                _lightPercent -= (float) gameTime.ElapsedGameTime.TotalMilliseconds / 1000f * _lightPercentAccelPerSecond;
                if (_lightPercent < 0)
                {
                    _lightPercent = 0;
                }
            }
            // Radius is _maxLightRange × _lightPercent, e.g. 3 × 0.5 = 1.5 halfway up the ramp.
            if (_lightPercent > 0)
            {
                playerEntity._map.NaiveLightRadiusDynamic(emitPosition, _maxLightRange * _lightPercent);
            }

            if (_recentlyUsed)
            {
                if (_lightPercent < 1f)
                {
                    _lightPercent += (float) gameTime.ElapsedGameTime.TotalMilliseconds / 1000f * _lightPercentAccelPerSecond;
                }
                if (_lightPercent > 1)
                {
                    _lightPercent = 1;
                }

                // Transitions only when jetpackThrust is neither current nor already transitioning
                // in, so the 0.25 transition isn't restarted every frame.
                if (playerEntity._animationPlayer.CurrentAnimation != "jetpackThrust" && playerEntity._animationPlayer.TransitionAnimation != "jetpackThrust")
                {
                    playerEntity._animationPlayer.TransitionToAnimation("jetpackThrust", 0.25f);
                }

                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/jetpack_test", emitPosition, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
            }

            _recentlyUsed = false;
        }

        private Vector2 DetermineJetpackEffectEmitPosition(PlayerEntity playerEntity)
        {
            Vector2 emitOffset = new Vector2(8, 8);

            return playerEntity.GetGlobalBonePosition("man_back", emitOffset);
        }
        #endregion Methods
    }
}
