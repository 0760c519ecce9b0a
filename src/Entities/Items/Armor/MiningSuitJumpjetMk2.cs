using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Demina;
using SignsOfLife.Entities.Player;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Thrust is limited by a per-jump time budget and by the player's energy, and it draws light
    /// that ramps up and fades.
    /// </summary>
    class MiningSuitJumpjetMk2 : BackArmor
    {
        /// <summary>
        /// Light percentage handler.
        /// </summary>
        float _lightPercent;

        /// <summary>
        /// Functionality bool.
        /// </summary>
        bool _recentlyUsed;

        /// <summary>
        /// Whether or not the jumpjet is severely impacting the players falling speed. 
        /// </summary>
        public bool _active;

        /// <summary>
        /// Time remaining in the single jump of the jetpack.
        /// </summary>
        float _timeRemaining = 0;

        /// <summary>
        /// Whether or not the jumpjet has been exausted for this jump. (Has to hit ground to allow again)
        /// </summary>
        bool _exaustedFuelForThisJump;

        /// <summary>
        /// Sprite animation that is played during the upward thrusting.
        /// </summary>
        CompiledSpriteAnimation _jetAnim;
        /// <summary>
        /// Unique id of the emitting particle effect for continual emit.
        /// </summary>
        int _pID;

        /// <summary>
        /// Acceleration of the players y velocity of the jet pack. (Negative)
        /// </summary>
        float _jetpackAccel = 1f;

        /// <summary>
        /// Percent to increase the light source per second of thrust.
        /// </summary>
        float _lightPercentAccelPerSecond = 3.0f;

        /// <summary>
        /// Maximum light range worth of light to give to the environment.
        /// </summary>
        float _maxLightRange = 3.0f;

        /// <summary>
        /// Maximum time for this upthrust.
        /// </summary>
        float _maxTime = 700f;

        /// <summary>
        /// Boolean allowing sprite FX.
        /// </summary>
        bool _allowSpriteFX = true;

        /// <summary>
        /// Usage of armor.
        /// </summary>
        public MiningSuitJumpjetMk2()
            : base(_textureName, _femaleTextureName, "Mining Suit Jumpjet Mk2")
        {
            // Unlock this armor piece.
            NewInventoryItemType = InventoryItemType.MINING_SUIT_JUMPJET_MK2;
            // Each instance takes its own particle ID, so its persistent emitter is kept apart
            // from other jumpjets.
            _pID = ParticleHandler.GetNextParticleID();
        }

        /// <summary>
        /// Runs every frame while the item is worn. Thrust needs space held, no disruption, being
        /// airborne, VelY above 0 and fuel left for this jump.
        /// </summary>
        public override void UpdateEquipped(GameTime gameTime, PlayerEntity playerEntity)
        {
            // The emit point is worked out every frame so the flare, light and particles follow
            // the back bone.
            var jetpackEmitPosition = DetermineJetpackEffectEmitPosition(playerEntity);

            // Check for reset.
            if (playerEntity.IsOnGround())
            {
                // Landing refills the whole budget. _timeRemaining is spent by thrust time below,
                // so the fuel check or the energy check stops thrust in mid-air.
                _timeRemaining = _maxTime;
                _exaustedFuelForThisJump = false;
            }

            // Ensure we have not already exausted our fuel.
            if (!_exaustedFuelForThisJump)
            {
                // If the space bar was pressed.
                if (playerEntity.HoldingSpace && playerEntity.DisruptTime <= 0)
                {
                    // If moving upwards and the player is not on the ground.
                    if (!playerEntity.IsOnGround() && playerEntity.VelY > 0)
                    {
                        // _active stays true through later frames until space is released,
                        // disruption starts, energy runs out or fuel is exhausted.
                        _active = true;

                        // Play spriteFX.
                        if (_allowSpriteFX)
                        {
                            // The flare is built once per press; _allowSpriteFX is only re-armed
                            // when space is released.
                            _allowSpriteFX = false;

                            // Animation looking flare.
                            _jetAnim = new CompiledSpriteAnimation(Graphics._effectsTexture, 25);
                            // The frames are added from 4 down to 0, so the flare plays in reverse
                            // index order.
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_4"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_3"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_2"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_1"));
                            _jetAnim.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "jumpjet_flare_0"));
                            // The flare plays once and then stops; the reposition block below runs
                            // only while it is playing.
                            _jetAnim.PlayOnce = true;
                            // The flare is flipped opposite to the player so it points away from
                            // the back. Example: with the player not flipped, it is offset -12 in
                            // x and +12 in y.
                            _jetAnim.IsFlipped = !playerEntity.IsFlipped;
                            if (playerEntity.IsFlipped)
                                _jetAnim.StartAt(jetpackEmitPosition + new Vector2(12, 12));
                            else
                                _jetAnim.StartAt(jetpackEmitPosition + new Vector2(-12, 12));
                        }
                    }
                }
                else
                {
                    // Releasing space is only noticed while fuel remains. After exhaustion,
                    // _active is cleared only by the fuel check or the energy check.
                    _allowSpriteFX = true;
                    _active = false;
                }
            }

            // Reposition and flip the jump jet fx.
            if (_jetAnim != null && _jetAnim.IsPlaying)
            {
                // This uses the same ±12 x and +12 y offsets as StartAt, with the flare centered
                // on its current frame size.
                if (playerEntity.IsFlipped)
                {
                    _jetAnim.IsFlipped = !playerEntity.IsFlipped;

                    // Position based on player x + armor dependent y.
                    _jetAnim.SetPosition(new Vector2(
                        jetpackEmitPosition.X - (_jetAnim.GetCurrentFrameBounds().Width / 2) + 12,
                        jetpackEmitPosition.Y - (_jetAnim.GetCurrentFrameBounds().Height / 2) + 12));
                }
                else
                {
                    // With the player not flipped, the flare sits 12 pixels to the left of the
                    // emit point instead of to the right.
                    _jetAnim.IsFlipped = !playerEntity.IsFlipped;

                    // Position based on player x + armor dependent y.
                    _jetAnim.SetPosition(new Vector2(
                        jetpackEmitPosition.X - (_jetAnim.GetCurrentFrameBounds().Width / 2) - 12,
                        jetpackEmitPosition.Y - (_jetAnim.GetCurrentFrameBounds().Height / 2) + 12));
                }
            }

            // Check for death.
            if (playerEntity.Energy <= 0)
                _active = false;

            // Finish.
            if (!_active) return;

            // Deplete fuel.
            _timeRemaining -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_timeRemaining < 0)
            {
                // The thrust below still runs for this frame even after fuel is marked exhausted.
                _active = false;
                _exaustedFuelForThisJump = true;
            }

            // Modify the falling speed.
            playerEntity._playingOverrideAnimation = false;
            // The drain is 30 energy per second. Example: 16 ms of thrust costs 0.48 energy.
            // Nothing here stops energy from going below 0.
            playerEntity.Energy -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 30f;
            // Thrust is a fixed 1 per frame, not scaled by elapsed time, so its strength depends
            // on the frame rate.
            playerEntity.VelY -= _jetpackAccel;
            // Setting this here makes the fade branch below unreachable; the light never fades
            // from inside this method.
            _recentlyUsed = true;

            // If jetpack is not recently used, decrease light effect.
            if (_lightPercent > 0 && !_recentlyUsed)
            {
                // This fades at 3 per second, so going from 1 to 0 takes about 0.33 s.
                _lightPercent -= ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000)
                    * _lightPercentAccelPerSecond;
                // This keeps the value from going below 0.
                if (_lightPercent < 0)
                    _lightPercent = 0;
            }

            // The light is drawn with the value from the previous frame, before this frame's
            // increase. Example: a value of 0.5 gives a radius of 1.5.
            if (_lightPercent > 0)
                // Emit light on environment based on particle effect.
                playerEntity._map.NaiveLightRadiusDynamic(
                    jetpackEmitPosition,
                    _maxLightRange * _lightPercent);

            // Effects.
            if (_recentlyUsed)
            {
                // Increase light effect.
                if (_lightPercent < 1.0f)
                    _lightPercent += ((float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000)
                        * _lightPercentAccelPerSecond;
                // This caps the value at 1, so the radius is never more than _maxLightRange, which
                // is 3.
                if (_lightPercent > 1.0f)
                    _lightPercent = 1f;

                // Checking both the current and the transition animation stops the transition from
                // restarting every frame.
                if (playerEntity._animationPlayer.CurrentAnimation != "jetpackThrust" &&
                    playerEntity._animationPlayer.TransitionAnimation != "jetpackThrust")
                    playerEntity._animationPlayer.TransitionToAnimation("jetpackThrust", .25f);

                // This is triggered every thrusting frame under this item's _pID, to keep the same
                // managed emitter running.
                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/jetpack_test", jetpackEmitPosition, ParticleDepth.OVER_LIGHTING);
            }
            // This resets the flag so a frame with no thrust counts as not recently used.
            _recentlyUsed = false;
        }

        /// <summary>
        /// Determines the point at which the jetpack effects will emit from.
        /// </summary>
        Vector2 DetermineJetpackEffectEmitPosition(PlayerEntity playerEntity)
        {
            // The bone name is fixed, and the offset of 8,8 is applied in the bone's local space.
            return playerEntity.GetGlobalBonePosition("man_back", new Vector2(8, 8));
        }

        /// <summary>
        /// Texture name of the back piece.
        /// </summary>
        static string _textureName = "h_mining_back";

        /// <summary>
        /// The texture used to render the female body part.
        /// </summary>
        static string _femaleTextureName = "h_mining_back";
    }
}
