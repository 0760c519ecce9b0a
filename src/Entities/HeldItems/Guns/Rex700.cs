/*
 * Implements a rifle that loads one round per reload animation and fires a single projectile with
 * recoil. When the fire animation ends, Reload is called. Each finished reload animation calls
 * ReloadEnd, which adds one round for the local player and calls Reload again, so reloading
 * repeats until the clip is full or inventory runs out, then returns to hold. Reload and hold are
 * announced to other clients as RELOAD_SHELL and HOLD actions, which PerformWeaponAction plays
 * back. Each shot also pushes a standing player backward and shakes the camera.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.HeldItems.Guns {
    internal sealed class Rex700 : Gun {
        private static string _name = "Rex 700";
        private static string _gunItemTextureName = "rifle_rex700";

        private static string _gunAnimationTextureName = "rex700_base";
        private static string _gunBoneName = "rex700_base";

        private BoneTransformation _gunTranformation;

        public Rex700() : base(_name, _gunItemTextureName) {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/PumpShotgun/pumpShotgunDict");
            _gunTexture = _gunDictionary.Texture;

            _inFrontOfPlayer = false;
            // Update replaces this with (90, 3) each time.
            BulletSpawnOffset = new Vector2(75, 3);
            _hidesBackArm = true;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_700);
            SetAmmo(InventoryItemType.AMMO_700);

            NewInventoryItemType = InventoryItemType.ELEPHANT_GUN;

            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/Rex700/rex700_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/Rex700/rex700_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/Rex700/rex700_reload"));

            //this will set the gun to idle.
            StartHoldAnimation();

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity) {
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.01f);
        }

        protected override void LoadAnimations() {
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer) {
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }


        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            if (e.TriggerString == "animationComplete") {
                //The reload and fire animations are done, go back to the idle.
                switch (_holdAnimationPlayer.CurrentAnimation) {
                    case "fire":
                        // pump actions auto pull, so just reload

                        Reload();
                        break;
                    case "reload":
                        ReloadEnd();
                        break;
                }
            }
            // The base handler also runs for every trigger, including animationComplete after the
            // cases above.
            base.KeyframeTriggerEvent(sender, e);
        }


        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation,
            int shotType = 0) {
            AudioHandler.PlayPositionalSoundFX("rex700_rifle_fire", playerEntity.CurGlobalCenter);

            // Adds a uniform offset in [-Spread, Spread) to the projectile's rotation.
            bulletRotation += (float) (MathUtils.random.NextDouble() * Spread*2 - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity,
                GunDamageModifier);
            // RemoveAmmo is called for one round of the current ammo type on every shot.
            RemoveAmmo(CurAmmoType, 1);

            // The flash and recoil direction is HoldRotation plus 270 degrees when flipped, or
            // plus 90 otherwise; for example, 10 degrees flipped gives 280.
            float bulletAngleDeg = (float) GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
                bulletAngleDeg += 270;
            else
                bulletAngleDeg += 90;
            float bulletAngleRad = (float) GeomUtils.DegreeToRadian(bulletAngleDeg);
            
            int particleCount = MathUtils.random.Next(3, 5);
            for (int i = 0; i < particleCount; i++) {
                float variation = 35;
                float variationRad = (float) GeomUtils.DegreeToRadian((MathUtils.random.NextDouble()*variation) - variation/2);
                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, bulletAngleRad + variationRad, new Vector2(0.5f, 0.5f), 75);
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                particle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(particle);
            }

            // Recoil subtracts five times the vector that angleRadToVector returns for the flash
            // angle from a standing player's velocity; crouching skips it.
            if (!_curPlayerEntity.isCrouched) {
                Vector2 backVec = GeomUtils.angleRadToVector(bulletAngleRad);
                _curPlayerEntity.Velocity -= (backVec*5);
            }

            // The screen shakes on every shot, crouched or not.
            CameraHandler.ShakeScreen(3, 1000);
        }

        /// <summary>
        ///     Should be called at the end of a animation in which we want to insert the reloaded rounds.
        /// </summary>
        public override void Reload() {
            // Only the local player's copy decides here. For example, with 2 of 5 rounds and
            // spares left, it sends RELOAD_SHELL and blends into reload. A full clip or no spares
            // sends HOLD and blends to hold.
            if (_curPlayerEntity != SpaceGame._playerEntity)
                return;
            if (AmmoInClip < ClipSize && GetAmmoRemaining(CurAmmoType) > 0) {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
            }
            else {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);
                _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
            }
        }

        /// <summary>
        /// Only the local copy adds the round, then Reload loads the next or returns to hold. For a
        /// ClipSize of 5 starting empty with enough spares, five reload animations run and the
        /// fifth ReloadEnd switches to hold.
        /// </summary>
        public override void ReloadEnd() {
            if (_curPlayerEntity == SpaceGame._playerEntity)
                AmmoInClip++;
            Reload();
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch) {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        /// <summary>
        /// Refuses shots while fire is current or blending in.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity) {
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.TransitionAnimation == "fire")
                return false;
            if (AmmoInClip <= 0) {
                // This && is true only when neither the current nor the blending animation is "reload",
                // so no new reload request comes while a reload is running.
                if (_holdAnimationPlayer.CurrentAnimation != "reload" &&
                    _holdAnimationPlayer.TransitionAnimation != "reload") {
                    Reload();
                    return false;
                }
            }
            // With rounds loaded, any active blend still blocks firing. A reload already playing
            // without a blend does not block, so a shot can interrupt a partial reload.
            return (AmmoInClip > 0) && !_holdAnimationPlayer.Transitioning;
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity) {
            base.Update(gameTime, map, playerEntity);
            // Resets the muzzle offset every frame, placing the spawn point 90 along the barrel.
            BulletSpawnOffset = new Vector2(90, 3);

            // Holding reload starts the round-by-round loop only when the clip is not full and
            // neither reload nor fire is current or blending in.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload" && _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire") {
                Reload();
            }
        }

        /// <summary>
        /// RELOAD_SHELL blends into reload over 0.3 and plays the shell-load sound. HOLD restores
        /// normal speed and blends to hold. transitionTime is ignored, other actions are ignored,
        /// and the base class is not called.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction,
    float transitionTime = .25f)
        {
            switch (weaponAction)
            {
                case WeaponAction.RELOAD_SHELL:
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.3f);
                    AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
                    break;
                case WeaponAction.HOLD:
                    _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                    break;
            }
        }
    }
}
