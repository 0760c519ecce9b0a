/*
 * Runs a charge-then-fire energy rifle. Holding primary fills a charge that fires on its own once
 * it reaches full. Holding secondary fills a charge that stops at full and fires when the button
 * is released. Update advances the shared _chargePercent from elapsed time. Both paths fire
 * through PreFire, which places the shot, calls Fire, sends it over the network and then lowers
 * handling. Charging can only start for the local player, and holding reload cancels any charge.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Text;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    class EnergyRifle : EnergyWeapon
    {
        private static string _name = "Energy Rifle";
        /// <summary>
        /// Folder prefix joined to each animation asset name in LoadAnimations.
        /// </summary>
        private static string _gunPath = "Weapons/Guns/Rifles/EnergyRifle/";

        // Variables
        private float _chargePercent = 0;
        private float _timeHoldingChargeMS = 0f;
        /// <summary>
        /// Only one of the two charging flags is ever set at a time, because each attack update
        /// starts a charge only when both are false.
        /// </summary>
        private bool _chargingPrimary  = false;
        private bool _chargingSecondary = false;
        private Cue _chargeLoopCue;
        /// <summary>
        /// The capacitor-fill sound from the latest charge start; releasing either button pauses it
        /// at once if it is still playing.
        /// </summary>
        private Cue _chargeCue;
        /// <summary>
        /// Countdown in milliseconds. It is set to 250 while reload is held, so charging stays
        /// cancelled for a short time after release. It keeps going negative afterwards, which is
        /// harmless because only values above zero are checked.
        /// </summary>
        private float _holdingReloadTime = 0;

        public string _gunBoneName = "energy_rifle_base";

        public EnergyRifle()
            : base(_name, "rifle_energy")
        {
            Name = _name;
            NewInventoryItemType = InventoryItemType.ENERGY_RIFLE;

            // Overwritten with (83, 6) on every Update, so this value only applies before the
            // first update.
            BulletSpawnOffset = new Vector2(52f, 3f);
            _hidesBackArm = true;

            StartHoldAnimation();
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            // Shots take their cost from the player's Energy in Fire rather than from a displayed
            // clip.
            DisplayHUDAmmo = false;
        }

        public override string GetStatString()
        {
            StringBuilder sb = new StringBuilder();
            // For example, MinDamage 10 and MaxDamage 20 give "Damage: 10-20". A HandlingSpeed of
            // 0.756 gives "Handling: 75%", because the int cast truncates.
            sb.Append("Damage: ").Append(MinDamage.ToString() + "-" + MaxDamage.ToString()).Append(Environment.NewLine);
            sb.Append("Energy/Shot: ").Append(EnergyCostPerShot).Append(Environment.NewLine);
            sb.Append("Handling: ").Append((int)(HandlingSpeed * 100)).Append("%").Append(Environment.NewLine);
            sb.Append("Recoil: ").Append((int)(KickVal * 100)).Append("%");
            return sb.ToString();
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation(_gunPath + "energy_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation(_gunPath + "energy_rifle_idle"));
            AddAnimation("charge", ContentHandler.GetAnimation(_gunPath + "energy_rifle_fillCapacitor"));
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // When either fire animation finishes, the player blends back to hold over 0.25 s.
            // AllowAttack depends on this return, since it refuses attacks outside hold or charge.
            if(e.TriggerString == "animationComplete"
                && _holdAnimationPlayer.CurrentAnimation == "fire")
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
            }

            if (e.TriggerString == "animationComplete"
                && _holdAnimationPlayer.CurrentAnimation == "fireFullCharge")
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
            }

        }

        public override bool ShowCrosshairCircle()
        {
            // The circle shows whenever any charge has built up, primary or secondary.
            if(_chargePercent > 0)
            {
                return true;
            }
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

            BulletSpawnOffset = new Vector2(83f, 6f);


            if (playerEntity.HoldingReload)
            {
                _holdingReloadTime = 250f; // ms
            }

            // A reload cancels both charges and forces the hold animation each frame until the
            // countdown runs out.
            if (playerEntity.HoldingReload || _holdingReloadTime > 0)
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                _chargePercent = 0;
                _chargingPrimary = false;
                _chargingSecondary = false;
            }

            _holdingReloadTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (_chargingPrimary)
            {
                // The rate is elapsed seconds divided by the charge time in seconds. With
                // ChargeTime 500 and a 16 ms frame, the charge gains 0.016 × 2 = 0.032 per frame,
                // so it is full after about 32 frames.
                _chargePercent += (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * (1 / (ChargeTime / 1000f)));

                if (_chargePercent >= 1)
                {
                    // Both flags are cleared before PreFire, so Fire sees _chargingSecondary false
                    // and uses GunDamageModifier.
                    _chargePercent = 0;
                    _chargingPrimary = false;
                    _chargingSecondary = false;
                    _chargePercent = 0;
                    PreFire(playerEntity);
                }
            }

            if (_chargingSecondary)
            {
                _chargePercent += (float)((gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * (1 / (AltChargeTime / 1000f)));
                // The secondary charge is clamped at 1 and waits for SecondaryAttackStop or a
                // primary press to fire it.
                if (_chargePercent >= 1)
                {
                    _chargePercent = 1;
                }
            }

        }

        protected override void PlayFireSoundFX(PlayerEntity playerEntity)
        {
            AudioHandler.PlayPositionalSoundFX("energy_rifle_fire", playerEntity.CurGlobalCenter);
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);

            // Releasing primary before the charge is full drops the charge and returns to hold, so
            // nothing is fired.
            if (_chargingPrimary)
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                _chargingPrimary = false;
                _chargePercent = 0;
            }

            if (_chargeCue != null && _chargeCue.IsPlaying)
            {
                SignsOfLife.Audio.AudioHandler.PauseCue(_chargeCue, AudioStopOptions.Immediate);
            }
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            // Remote copies of the player never start charges here. Their shots reach other
            // clients through SendPlayerGunFire in PreFire.
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            if (_curFireTime < _fireDelay)
            {
                return;
            }

            // A refused attack resets the fire timer, which delays the next attempt by a full
            // _fireDelay.
            if (!AllowAttack(playerEntity))
            {
                _curFireTime = 0f;
                return;
            }

            // A full secondary charge fires as soon as primary is pressed. _chargingSecondary is
            // still true during PreFire, so the shot uses AltGunDamageModifier.
            if (_chargePercent >= 1)
            {
                PreFire(playerEntity);
                _chargingSecondary = false;
                _chargePercent = 0;
            }
            else if (!_chargingPrimary && !_chargingSecondary)
            {
                _chargingPrimary = true;
                _chargePercent = 0;
                // The blend into the charge animation lasts as long as the charge, so the visual
                // fill tracks _chargePercent.
                _holdAnimationPlayer.TransitionToAnimation("charge", ChargeTime / 1000f);
                _chargeCue = AudioHandler.PlayPositionalSoundFX("energy_rifle_fillCapacitor", playerEntity.CurGlobalCenter);
            }
        }

        private void PreFire(PlayerEntity playerEntity)
        {
            Map currentMap = playerEntity.GetMap();

            _curFireTime = 0f;

            PlayFireAnimation(playerEntity);

            // The spawn point is anchored to the front upper-arm bone of _curPlayerEntity, while
            // rotation and flip come from the playerEntity argument.
            Vector2 upperArmGlobalPos = _curPlayerEntity.GetGlobalBonePosition("man_upperarm_front");

            float gunRotation = playerEntity.HoldRotation;
            // X is scaled by -1 when the player is flipped, and Y is always mirrored. This is
            // applied before rotation, so the muzzle offset follows both facing and aim.
            Matrix mat = Matrix.CreateScale((1f * (playerEntity.IsFlipped ? -1 : 1)), -1f, 1f);
            mat *= Matrix.CreateRotationZ(gunRotation);

            Vector2 bulletOffset = Vector2.Transform(BulletSpawnOffset, mat);
            // When the player is not flipped, the projectile heading is turned by π to match the
            // mirrored transform.
            if (!playerEntity.IsFlipped)
            {
                gunRotation -= (float)Math.PI;
            }

            bulletOffset.X += upperArmGlobalPos.X;
            bulletOffset.Y += upperArmGlobalPos.Y;

            AmmoInClip -= 1;

            // For this one shot, Spread is swapped for a value based on handling and accuracy,
            // then restored after Fire and the network send.
            double startSpread = Spread;

            Spread = HeldItem.GetSpread(MinSpread, MaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier, 1f);

            System.Console.WriteLine(Spread.ToString() + "," + HandlingPercent.ToString());

            if (RecoilOnFire)
            {
                RecoilPosture = true;
            }

            PlayFireSoundFX(playerEntity);
            Fire(playerEntity, currentMap, bulletOffset, gunRotation);
            SteamNetworkClient.SendPlayerGunFire(playerEntity, currentMap, bulletOffset, gunRotation);

            Spread = startSpread;

            // Each shot lowers handling by a quarter of KickVal, clamped at 0. For example,
            // KickVal 0.4 costs 0.1 per shot.
            HandlingPercent -= (0.25f * KickVal);
            if (HandlingPercent < 0)
            {
                HandlingPercent = 0;
            }
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // The energy cost is charged here, so every shot, local or fired through this method
            // by other callers, spends it.
            playerEntity.Energy -= EnergyCostPerShot;
            // Adds a uniform random deviation in [-Spread, Spread) to the heading.
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);
            float damageMod = GunDamageModifier;

            if(_chargingSecondary)
            {
                damageMod = AltGunDamageModifier;
            }

            EntityHandler.AddTopProjectile(map,
                new EnergyRifleProjectile(bulletSpawnLocation.X, bulletSpawnLocation.Y, 36, 13, bulletRotation, playerEntity, damageMod));

            float curRotDeg = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);

            // The hold rotation is turned 270° when flipped and 90° otherwise, then converted back
            // to radians to aim the muzzle flash.
            if (playerEntity.IsFlipped)
            {
                curRotDeg += 270;
            }
            else
            {
                curRotDeg += 90;
            }

            curRotDeg = (float)GeomUtils.DegreeToRadian(curRotDeg);

            // Random.Next excludes its upper bound, so this spawns 3 or 4 particles.
            int pCount = MathUtils.random.Next(3, 5);
            for (int i = 0; i < pCount; i++)
            {
                float spawnDist = 35;
                // Each particle is offset by a random angle within ±17.5° of the muzzle direction.
                float xOffset = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * spawnDist) - spawnDist / 2);
                MuzzleFlashParticle mP = new MuzzleFlashParticle(bulletSpawnLocation, curRotDeg + xOffset, new Vector2(0.7f, 0.7f), 75);

                // The dynamic light call runs once per particle, not once per shot.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);

                mP.Color = Color.Cyan;

                map.AboveLightingManualParticles.Add(mP);
            }
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);

            // The dry-fire click plays only for the local player when energy is below one shot's
            // cost.
            if (_curPlayerEntity == SpaceGame._playerEntity && playerEntity.Energy < EnergyCostPerShot)
            {
                AudioHandler.PlayPositionalSoundFX("gun_dry_fire", playerEntity.CurGlobalCenter);
            }
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);

            // A secondary charge fires on release only when it is full. Any earlier release
            // cancels it and returns to hold.
            if (_chargePercent >= 1 && _chargingSecondary)
            {
                PreFire(playerEntity);
                _chargingSecondary = false;
                _chargePercent = 0;
            }
            else
            {
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
                _chargingSecondary = false;
                _chargePercent = 0;
            }

            if (_chargeCue != null && _chargeCue.IsPlaying)
            {
                SignsOfLife.Audio.AudioHandler.PauseCue(_chargeCue, AudioStopOptions.Immediate);
            }
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            if (_curFireTime < _fireDelay)
            {
                return;
            }

            if (!AllowAttack(playerEntity))
            {
                _curFireTime = 0f;
                return;
            }

            // A secondary charge starts only when neither charge is active, so it cannot override
            // a primary charge in progress.
            if (!_chargingPrimary && !_chargingSecondary)
            {
                _chargingSecondary = true;
                _chargePercent = 0;
                _holdAnimationPlayer.TransitionToAnimation("charge", AltChargeTime / 1000f);
                _chargeCue = AudioHandler.PlayPositionalSoundFX("energy_rifle_fillCapacitor", playerEntity.CurGlobalCenter);
            }
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Attacks are allowed only when the player is settled in hold, or in charge with no
            // blend running, and has at least one shot's energy. For example, during "fire" or its
            // 0.25 s blend back to hold, this returns false.
            if(_holdAnimationPlayer.CurrentAnimation == "hold" || (_holdAnimationPlayer.CurrentAnimation == "charge" && !_holdAnimationPlayer.Transitioning))
            {
                if (!_holdAnimationPlayer.Transitioning && playerEntity.Energy >= EnergyCostPerShot)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
