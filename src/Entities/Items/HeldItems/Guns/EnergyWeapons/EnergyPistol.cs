/*
 * Runs an energy pistol whose secondary attack charges a shot and fires it when the button is
 * released. SecondaryAttackUpdate runs only for the local player. It starts charging from the idle
 * "hold" animation when energy covers one shot, then grows _chargePercent over ChargeTime, drains
 * energy and fades in a loop sound once the charge is full. SecondaryAttackStop fires if any
 * charge built up: it places the shot at the front upper-arm bone, calls Fire, sends the shot over
 * the network, applies recoil and plays a fire animation. A full charge fires shot type 1 at
 * double damage. KeyframeTriggerEvent returns the gun to "hold" after either fire animation, which
 * lets AllowAttack and a new charge start again.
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
    class EnergyPistol : EnergyWeapon
    {
        public string _gunBoneName = "energyPistol_base";
        private static string _name = "Energy Pistol";
        private static string _gunPath = "Animations/Pistols/energyPistol/";

        /// <summary>
        /// Charge level from 0 to 1, clamped at 1 in SecondaryAttackUpdate; any value above 0 shows
        /// the crosshair circle and makes a release fire.
        /// </summary>
        private float _chargePercent;
        /// <summary>
        /// Milliseconds spent at full charge; it only grows while _chargePercent is 1 and is used
        /// to fade in the full-charge loop sound.
        /// </summary>
        private float _timeHoldingChargeMS;
        /// <summary>
        /// Set when a charge begins and cleared on release, so later updates keep the charge
        /// instead of resetting it.
        /// </summary>
        private bool _charging;

        /// <summary>
        /// Full-charge loop cue and charge-up cue; both are paused, not stopped, on release, and
        /// the loop cue is resumed if it is found paused.
        /// </summary>
        private Cue _chargeLoopCue;
        private Cue _chargeCue;

        public EnergyPistol()
            : base(_name, "gun_energyPistol")
        {
            this.Name = _name;
            this.NewInventoryItemType = InventoryItemType.ENERGY_PISTOL;
            this.BulletSpawnOffset = new Vector2(0, 0);

            _hidesBackArm = true;
            _inFrontOfPlayer = false;
            StartHoldAnimation();

            // Hides the origin bone and every arm and hand bone of this item's animation rig.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
            this.DisplayHUDAmmo = false;
        }

        #region Overrides

        public override string GetStatString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: MinDamage 5 and MaxDamage 10 give "Damage: 5-10"; the int casts below
            // truncate, so HandlingSpeed 0.857 shows as "85%".
            sb.Append("Damage: ").Append(MinDamage.ToString() + "-" + MaxDamage.ToString()).Append(System.Environment.NewLine);
            sb.Append("Energy/Shot: ").Append(EnergyCostPerShot).Append(System.Environment.NewLine);
            sb.Append("Handling: ").Append((int)(HandlingSpeed * 100)).Append("%").Append(System.Environment.NewLine);
            sb.Append("Recoil: ").Append((int)(KickVal * 100)).Append("%");
            return sb.ToString();
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation(_gunPath + "energyPistol_fire"));
            AddAnimation("fireFullCharge", ContentHandler.GetAnimation(_gunPath + "energyPistol_fireFullCharge"));
            AddAnimation("hold", ContentHandler.GetAnimation(_gunPath + "energyPistol_idle"));
            AddAnimation("charge", ContentHandler.GetAnimation(_gunPath + "energyPistol_charge"));
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // Both fire animations blend back to "hold" when they finish; without this,
            // AllowAttack and the start of a new charge, which both require "hold", would stay
            // blocked.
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
            // The circle shows for as long as any charge has built up.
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

            // Set every frame after the base update, which overrides the zero offset from the
            // constructor; SecondaryAttackStop reads it to place the shot.
            BulletSpawnOffset = new Vector2(52, 3);
        }

        protected override void PlayFireSoundFX(PlayerEntity playerEntity)
        {
            AudioHandler.PlayPositionalSoundFX("gun_energypistol_fire", playerEntity.CurGlobalCenter);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // A flat energy cost per shot is deducted here, with no check; charging only begins
            // when energy covers this cost.
            playerEntity.Energy -= EnergyCostPerShot;
            float damageMod = GunDamageModifier;
            // A full charge doubles the damage modifier, for example 1.5 becomes 3.0, and the shot
            // type is also passed to the projectile.
            if (shotType == 1)
                damageMod *= 2;

            EntityHandler.AddTopProjectile(map, new EnergyPistolProjectile(bulletSpawnLocation.X, bulletSpawnLocation.Y, 36, 13, bulletRotation, playerEntity, damageMod, shotType));

            // The muzzle-flash direction is built in degrees and converted back: HoldRotation 0,
            // unflipped, gives 0 + 90 = 90 degrees, about 1.571 rad.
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


            // Random.Next's upper bound is exclusive, so 3 or 4 cyan particles spawn, each aimed
            // within ±17.5 degrees of that direction, and each adds a small dynamic light at the
            // muzzle.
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

            // The cues are paused immediately so the loop can be resumed on the next full charge.
            if (_chargeLoopCue != null && _chargeLoopCue.IsPlaying)
                AudioHandler.PauseCue(_chargeLoopCue, AudioStopOptions.Immediate);

            if (_chargeCue != null && _chargeCue.IsPlaying)
                AudioHandler.PauseCue(_chargeCue, AudioStopOptions.Immediate);

            _charging = false;
            _curFireTime = 0;

            if (_chargePercent > 0)
            {
                Map map = playerEntity.GetMap();
                // The front upper-arm bone is the pivot. The offset is mirrored in X when flipped,
                // flipped in Y, rotated by HoldRotation and then added to the pivot. Unflipped at
                // rotation 0, (52,3) becomes (52,-3) from the bone.
                Vector2 translate = GetGlobalBonePosition(playerEntity, playerEntity._frontUpperArmBoneName, Vector2.Zero);
                float rotation = playerEntity.HoldRotation;
                Matrix offsetMatrix = Matrix.CreateScale(1 * (playerEntity.IsFlipped ? -1 : 1), -1, 1) * Matrix.CreateRotationZ(rotation);
                Matrix positionMatrix = Matrix.CreateTranslation(translate.X, translate.Y, 0);
                Vector2 finalPosition = Vector2.Transform(BulletSpawnOffset, offsetMatrix);
                // When unflipped, the projectile rotation is turned by π radians.
                if(!playerEntity.IsFlipped)
                {
                    rotation -= (float)Math.PI;
                }
                finalPosition.X += translate.X;
                finalPosition.Y += translate.Y;

                AmmoInClip -= 1;

                // Spread is swapped to the alternate-fire value, from AltMinSpread, AltMaxSpread,
                // handling and accuracy, around Fire and the network send, then restored.
                double preSpread = Spread;
                Spread = HeldItem.GetSpread(AltMinSpread, AltMaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier);
                if (AltRecoilOnFire)
                    RecoilPosture = true;

                AudioHandler.PlayPositionalSoundFX("energy_pistol_charge_fire", playerEntity.CurGlobalCenter);

                int shotType = 0;
                // Only a full charge gives shot type 1; a partial charge still fires, at normal
                // damage.
                if (_chargePercent >= 1)
                    shotType = 1;
                Fire(playerEntity, map, finalPosition, rotation, shotType);
                SteamNetworkClient.SendPlayerGunFire(playerEntity, map, finalPosition, rotation);
                Spread = preSpread;

                // Handling drops by a quarter of AltKickVal, floored at 0; for example AltKickVal
                // 0.8 takes 0.2 off.
                HandlingPercent -= (0.25f * AltKickVal);
                if (HandlingPercent < 0)
                    HandlingPercent = 0;

                // The recoil kick turns HoldRotation by 15 degrees (about 0.262 rad), added when
                // flipped and subtracted otherwise.
                if (_curPlayerEntity.IsFlipped)
                {
                    _curPlayerEntity.HoldRotation += (15 * (float)(Math.PI / 180));
                }
                else
                {
                    _curPlayerEntity.HoldRotation -= (15 * (float)(Math.PI / 180));
                }

                if (_chargePercent >= 1)
                    _holdAnimationPlayer.TransitionToAnimation("fireFullCharge", 0.01f);
                else
                    _holdAnimationPlayer.TransitionToAnimation("fire", 0.01f);

                // Both counters reset so the next charge starts from zero.
                _chargePercent = 0;
                _timeHoldingChargeMS = 0;
            }
            else
            {
                // A release with no charge only returns the gun to its idle animation.
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                _chargePercent = 0;
                _timeHoldingChargeMS = 0;
            }
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            // Charging is handled only by the local player's instance; for any other player entity
            // this does nothing.
            if (playerEntity != SpaceGame._playerEntity)
                return;
            
            // A charge starts only from an idle, not yet charging state with enough energy; it
            // resets the counters and plays the charge-up sound.
            if (!_charging && _holdAnimationPlayer.CurrentAnimation == "hold" && playerEntity.Energy >= EnergyCostPerShot)
            {
                _charging = true;
                _chargePercent = 0;
                _timeHoldingChargeMS = 0;

                _chargeCue = AudioHandler.PlayPositionalSoundFX("energy_pistol_chargeUp", playerEntity.CurGlobalCenter);
            }

            // If no charge could start, for example because energy is too low, the fire timer is
            // reset and nothing else happens.
            if(!_charging)
            {
                _curFireTime = 0;
                return;
            }

                // The loop volume is driven by a distance: the real distance, floored at 1, plus a
                // penalty of 1500 × (1 − t/1000), with t capped at 1000 ms. At t=250 the penalty
                // is 1125; at 1000 ms it is 0, so the loop fades in over one second.
                if (_chargePercent >= 1)
                {
                    float distanceToPlayer = GeomUtils.distance(playerEntity.X, playerEntity.Y, _curPlayerEntity.CurGlobalCenter.X, _curPlayerEntity.CurGlobalCenter.Y);
                    if (distanceToPlayer <= 0)
                        distanceToPlayer = 1;
                    float maxDistance = 1500;
                    float maxVolumeDistToPlayerDepletetionMS = 1000;
                    float durationHoldingChargeMS = _timeHoldingChargeMS;
                    if (durationHoldingChargeMS > maxVolumeDistToPlayerDepletetionMS)
                        durationHoldingChargeMS = maxVolumeDistToPlayerDepletetionMS;

                    distanceToPlayer += (maxDistance * (1f - (durationHoldingChargeMS / maxVolumeDistToPlayerDepletetionMS)));
                    _chargeLoopCue = AudioHandler.UpdatePersistentCue(_chargeLoopCue, "energy_pistol_fullChargeLoop", distanceToPlayer, true);
                    // The loop cue is resumed here if an earlier release paused it.
                    if(_chargeLoopCue != null && _chargeLoopCue.IsPlaying && _chargeLoopCue.IsPaused)
                    {
                        _chargeLoopCue.Resume();
                    }
                }

                // Charge grows by elapsed seconds divided by ChargeTime in seconds; with
                // ChargeTime 1500 and a 16 ms frame that adds about 0.0107, reaching full after
                // about 1.5 s.
                _chargePercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds/1000d) / (ChargeTime / 1000f);
                if (_chargePercent > 1)
                    _chargePercent = 1;


            // While charging, energy drains at 5 per second, even at full charge; a 16 ms frame
            // costs 0.08.
            playerEntity.Energy -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000d) * 5f;

            if (_chargePercent >= 1)
            {
                _timeHoldingChargeMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            
            // The charge animation blends in over 2 seconds, started only when it is not already
            // playing and no transition is running.
            if(_holdAnimationPlayer.CurrentAnimation != "charge" && !_holdAnimationPlayer.Transitioning)
            {
                _holdAnimationPlayer.TransitionToAnimation("charge", 2f);
            }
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
