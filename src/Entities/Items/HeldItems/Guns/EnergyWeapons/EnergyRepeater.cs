/*
 * Runs an energy repeater where holding either attack button charges a capacitor and a full charge
 * fires a burst of three shots. PrimaryAttackUpdate and SecondaryAttackUpdate run only for the
 * local player and start a charge only when AllowAttack passes and nothing is in progress; they
 * set a charging flag, start the charge animation and play the capacitor sound. Update advances
 * _chargePercent using ChargeTime or AltChargeTime. At full charge it switches to burst mode and
 * calls PreFire each time _curFireTime reaches FireDelay until the burst count runs out. Releasing
 * a button cancels the charge or burst. Update also fades out and disposes the capacitor sound,
 * and cancels everything when energy falls below one shot's cost. PreFire places the shot and sets
 * spread; Fire spends energy and spawns the projectile and particles.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.IO;
using System;
using System.Text;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    class EnergyRepeater : EnergyWeapon
    {
        public string _gunBoneName = "energy_repeater_base";
        private static string _name = "Energy Repeater";
        private static string _gunPath = "Animations/SMGs/energyRepeater/";

        /// <summary>
        /// Charge level from 0 to 1, shared by primary and secondary charging; it resets to 0 as
        /// soon as it reaches full and the burst starts.
        /// </summary>
        private float _chargePercent;
        private float _timeHoldingChargeMS;
        /// <summary>
        /// At most one of the two charging flags is set at a time, since a charge only starts when
        /// neither flag nor _firingBurst is set.
        /// </summary>
        private bool _chargingPrimary;
        private bool _chargingSecondary;
        private bool _firingBurst;
        private int _maxShotsInBurst = 3;
        /// <summary>
        /// Counts down once per shot; the burst ends at 0.
        /// </summary>
        private int _shotsRemainingInBurst;

        private Cue _chargeLoopCue;
        /// <summary>
        /// The sound effect is loaded once; a new instance is created for each charge and disposed
        /// after fading out.
        /// </summary>
        private SoundEffect _chargeSoundEffect;
        private SoundEffectInstance _chargeInstance;
        /// <summary>
        /// While set, Update lowers the instance's volume. _stopDelayMS then counts down from 1000
        /// ms at zero volume before the instance is stopped and disposed.
        /// </summary>
        private bool _stoppingChargeSound;
        private float _stopDelayMS = 1000;


        public EnergyRepeater()
            : base(_name, "smg_energyRepeater")
        {
            this.Name = _name;
            this.NewInventoryItemType = InventoryItemType.ENERGY_REPEATER;
            // The offset is set once here, because nothing else changes it.
            this.BulletSpawnOffset = new Vector2(52, 3);

            _hidesBackArm = true;
            StartHoldAnimation();

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
            this.DisplayHUDAmmo = false;

            _chargeSoundEffect = ContentHandler.GetSoundEffect("Audio/SoundFX/energy_repeater_fillCapacitor");
        }

        #region Overrides

        public override string GetStatString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Damage: ").Append(MinDamage.ToString() + "-" + MaxDamage.ToString()).Append(System.Environment.NewLine);
            sb.Append("Energy/Shot: ").Append(EnergyCostPerShot).Append(System.Environment.NewLine);
            sb.Append("Handling: ").Append((int)(HandlingSpeed * 100)).Append("%").Append(System.Environment.NewLine);
            sb.Append("Recoil: ").Append((int)(KickVal * 100)).Append("%");
            return sb.ToString();
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation(_gunPath + "energy_repeater_fire"));
            // Both fire animations use the same asset, so a burst looks the same whichever button
            // charged it.
            AddAnimation("fireFullCharge", ContentHandler.GetAnimation(_gunPath + "energy_repeater_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation(_gunPath + "energy_repeater_idle"));
            AddAnimation("charge", ContentHandler.GetAnimation(_gunPath + "energy_repeater_fillCapacitor"));
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // Both fire animations blend back to "hold" when they finish, which AllowAttack
            // requires before a new charge can start.
            if (e.TriggerString == "animationComplete" && _holdAnimationPlayer.CurrentAnimation == "fire")
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
            }

            if (e.TriggerString == "animationComplete" && _holdAnimationPlayer.CurrentAnimation == "fireFullCharge")
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
            }
        }

        public override bool ShowCrosshairCircle()
        {
            if (_chargePercent > 0)
                return true;

            return false;
        }

        public override float GetCurChargePercent()
        {
            return _chargePercent;
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            
            if(_stoppingChargeSound)
            {
                // Volume falls by 4 per second, so at full volume a fade takes about 0.25 s; a 16
                // ms frame removes 0.064. The volume is clamped at 0 and never goes negative.
                float stopSpeed = 4f;
                if (_chargeInstance != null)
                {

                    float changeAmount = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * stopSpeed;
                    if (_chargeInstance.Volume <= changeAmount)
                    {
                        _chargeInstance.Volume = 0;
                    }
                    else
                    {
                        _chargeInstance.Volume -= changeAmount;
                    }

                    if (_chargeInstance.Volume <= 0 && _chargeInstance != null)
                    {
                        // Only once the volume is 0 does the 1000 ms delay count down; after it
                        // the instance is stopped, disposed and cleared.
                        _stopDelayMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (_stopDelayMS <= 0)
                        {
                            _stoppingChargeSound = false;
                            _chargeInstance.Stop(false);
                            _chargeInstance.Dispose();
                            _chargeInstance = null;
                        }
                    }
                }
            }

            if (_chargingPrimary)
            {
                // Charge grows by elapsed seconds times 1/ChargeTime in seconds; with ChargeTime
                // 500 a 16 ms frame adds 0.032. This step runs before the energy check.
                _chargePercent += (float)((double)gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * (1 / (ChargeTime / 1000f)));
                if (_chargePercent >= 1)
                {
                    // At full charge, charging ends and a burst of _maxShotsInBurst shots is
                    // armed.
                    _chargePercent = 0;
                    _chargingPrimary = false;
                    _firingBurst = true;
                    _shotsRemainingInBurst = _maxShotsInBurst;
                }
            }
            // Secondary charging and burst firing go on only while energy covers one shot, so each
            // burst shot is checked before it fires.
            if (playerEntity.Energy >= EnergyCostPerShot)
            {
                if (_chargingSecondary)
                {
                    _chargePercent += (float)((double)gameTime.ElapsedGameTime.TotalMilliseconds / 1000d * (1 / (AltChargeTime / 1000f)));
                    if (_chargePercent >= 1)
                    {
                        _chargePercent = 0;
                        _chargingSecondary = false;
                        _firingBurst = true;
                        _shotsRemainingInBurst = _maxShotsInBurst;
                    }
                }
                if (_firingBurst)
                {
                    if (_shotsRemainingInBurst > 0)
                    {
                        // Burst shots are spaced by FireDelay; the timer resets on each shot here
                        // and again in PreFire.
                        if (_curFireTime >= FireDelay)
                        {
                            _curFireTime = 0;
                            _shotsRemainingInBurst--;
                            this.PreFire(playerEntity);

                            if (_shotsRemainingInBurst <= 0)
                            {
                                _firingBurst = false;
                            }
                        }
                    }
                }
            }
            else
            {
                //No more chargin or firing
                _chargePercent = 0;
                // When energy runs out, all charge and burst state is cleared in the same frame,
                // even a primary charge that just advanced above, and the gun blends back to
                // "hold" unless a transition is running.
                _chargingPrimary = false;
                _chargingSecondary = false;
                _firingBurst = false;
                _shotsRemainingInBurst = 0;
                if (_holdAnimationPlayer.CurrentAnimation != "hold" && !_holdAnimationPlayer.Transitioning)
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                }
            }
        }

        protected override void PlayFireSoundFX(PlayerEntity playerEntity)
        {
            AudioHandler.PlayPositionalSoundFX("energy_repeater_fire", playerEntity.CurGlobalCenter);
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            // Only the local player's instance starts charges.
            if (playerEntity != SpaceGame._playerEntity)
                return;

            if (_curFireTime < _fireDelay)
                return;

            // AllowAttack is false while the charge or fire animation or any transition is
            // playing, so in that time this only resets the fire timer.
            if (!this.AllowAttack(playerEntity))
            {
                _curFireTime = 0;
                return;
            }

            
            // A new charge starts only when nothing is charging or firing. The charge animation's
            // blend time equals ChargeTime in seconds, so the animation and the charge finish
            // together.
            if (!_chargingPrimary && !_chargingSecondary && !_firingBurst)
            {
                //Start charging
                _chargingPrimary = true;
                _chargePercent = 0;
                _holdAnimationPlayer.TransitionToAnimation("charge", ChargeTime / 1000f);

                this.PlayChargeSound();
            }
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);

            // Releasing primary drops a charge or burst in progress, including unfired shots, and
            // starts fading the capacitor sound.
            if (_firingBurst || _chargingPrimary)
            {
                StopChargeSound();

                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                _firingBurst = false;
                _chargingPrimary = false;
                _chargePercent = 0;
                _shotsRemainingInBurst = 0;
            }
        }

        private void PreFire(PlayerEntity playerEntity)
        {
            Map map = playerEntity.GetMap();
            _curFireTime = 0;
            PlayFireAnimation(playerEntity);
            // The shot is placed as in the pistol: the bone is the pivot and the offset is
            // mirrored in X when flipped, flipped in Y and rotated by HoldRotation. Unflipped at
            // rotation 0, (52,3) becomes (52,-3) from the bone.
            Vector2 translate = _curPlayerEntity.GetGlobalBonePosition("man_upperarm_front", Vector2.Zero);
            float rotation = playerEntity.HoldRotation;
            Matrix offsetMatrix = Matrix.CreateScale(1 * (playerEntity.IsFlipped ? -1 : 1), -1, 1) * Matrix.CreateRotationZ(rotation);
            Matrix positionMatrix = Matrix.CreateTranslation(translate.X, translate.Y, 0);
            Vector2 finalPosition = Vector2.Transform(BulletSpawnOffset, offsetMatrix);
            if (!playerEntity.IsFlipped)
            {
                rotation -= (float)Math.PI;
            }
            finalPosition.X += translate.X;
            finalPosition.Y += translate.Y;

            AmmoInClip -= 1;

            double preSpread = Spread;
            // Spread is swapped to the primary value before Fire, which reads it to randomise the
            // shot direction, and is restored afterwards.
            Spread = HeldItem.GetSpread(MinSpread, MaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier);

            System.Console.WriteLine(Spread.ToString() + "," + HandlingPercent.ToString());
            if (RecoilOnFire)
                RecoilPosture = true;

            PlayFireSoundFX(playerEntity);
            Fire(playerEntity, map, finalPosition, rotation);

            SteamNetworkClient.SendPlayerGunFire(playerEntity, map, finalPosition, rotation);

            Spread = preSpread;
            // Each shot costs a quarter of KickVal in handling, floored at 0; a burst of three
            // with KickVal 0.4 takes 0.3 off.
            HandlingPercent -= (0.25f * KickVal);
            if (HandlingPercent < 0)
                HandlingPercent = 0;
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Every shot in a burst deducts the full energy cost.
            playerEntity.Energy -= EnergyCostPerShot;
            // The shot direction gets a random offset in [−Spread, +Spread); with Spread 0.05 the
            // rotation shifts by up to ±0.05.
            bulletRotation += (float)(((MathUtils.random.NextDouble()) * (Spread * 2)) - Spread);
            // The repeater always fires shot type 0 with the unchanged damage modifier.
            EntityHandler.AddTopProjectile(map, new EnergyPistolProjectile(bulletSpawnLocation.X, bulletSpawnLocation.Y, 36, 13, bulletRotation, playerEntity, GunDamageModifier, 0));

            float holdRotRad = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
            {
                holdRotRad += 270;
            }
            else
            {
                holdRotRad += 90;
            }
            holdRotRad = (float)GeomUtils.DegreeToRadian(holdRotRad);


            // 3 or 4 cyan muzzle particles, each within ±17.5 degrees of the hold direction, each
            // adding a small dynamic light.
            int numParticles = MathUtils.random.Next(3, 5);
            for (int i = 0; i < numParticles; i++)
            {
                float spread = 35;
                double spreadRad = GeomUtils.DegreeToRadian((float)((MathUtils.random.NextDouble() * spread) - (spread / 2)));
                MuzzleFlashParticle mParticle = new MuzzleFlashParticle(bulletSpawnLocation, holdRotRad + (float)spreadRad, new Vector2(0.7f, 0.7f), 75);
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5f);
                mParticle.Color = Color.Cyan;
                map.AboveLightingManualParticles.Add(mParticle);
            }
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);

            // The dry-fire click plays only for the local player and only when energy is below one
            // shot's cost.
            if (_curPlayerEntity == SpaceGame._playerEntity && playerEntity.Energy < EnergyCostPerShot)
            {
                AudioHandler.PlayPositionalSoundFX("gun_dry_fire", playerEntity.CurGlobalCenter);
            }
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);

            if (_firingBurst || _chargingSecondary)
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                _firingBurst = false;
                _chargingSecondary = false;
                _chargePercent = 0;
                _shotsRemainingInBurst = 0;
            }

            // A fade is started on every secondary release, even when nothing was charging, and
            // the 1000 ms stop delay is reset.
            StopChargeSound();
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity)
                return;

            if (_firingBurst)
            {
                // While a burst runs, each secondary update refills the remaining shots to three,
                // so the burst lasts as long as the button is held and energy lasts.
                _shotsRemainingInBurst = _maxShotsInBurst;
            }

            if (_curFireTime < _fireDelay)
                return;

            if (!this.AllowAttack(playerEntity))
            {
                _curFireTime = 0;
                return;
            }


            if (!_chargingPrimary && !_chargingSecondary && !_firingBurst)
            {
                //Start charging
                _chargingSecondary = true;
                _chargePercent = 0;
                // The charge animation's blend time equals AltChargeTime in seconds, matching how
                // long a secondary charge takes.
                _holdAnimationPlayer.TransitionToAnimation("charge", (float)AltChargeTime / 1000f);

                this.PlayChargeSound();
            }
        }

        private void PlayChargeSound()
        {
            // StopChargeSound sets the fading flag and resets the delay; the last line of this
            // method clears the flag again, so the new instance plays without fading.
            this.StopChargeSound();
            _chargeInstance = _chargeSoundEffect.CreateInstance();
            _chargeInstance.IsLooped = false;
            // Volume scales with the sound setting out of 11: a setting of 11 gives 1.0, and 5
            // gives about 0.45.
            _chargeInstance.Volume = 1f * ((float)Settings.SoundFXVolume / 11f);
            _chargeInstance.Play();
            _stoppingChargeSound = false;
        }

        /// <summary>
        /// This only flags the fade and resets its delay; Update does the fading and disposal over
        /// later frames.
        /// </summary>
        private void StopChargeSound()
        {
            _stoppingChargeSound = true;
            _stopDelayMS = 1000;
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // An attack is allowed only when idle in "hold", with no transition running and enough
            // energy for one shot.
            if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning && playerEntity.Energy >= EnergyCostPerShot)
                return true;

            return false;
        }

        #endregion Overrides
    }
}
