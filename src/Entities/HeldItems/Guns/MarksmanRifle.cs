/*
 * Implements a single-shot rifle whose fire, reload and hold phases are animations on the hold
 * animation player. Reloads are decided by the local player, who sends RELOAD_SHELL or HOLD to
 * other clients and starts the matching animation; PerformWeaponAction plays those same actions on
 * copies that receive them. When the fire animation ends, an empty clip calls Reload and any other
 * clip returns to hold. When the reload animation ends, ReloadEnd is called. AllowAttack refuses
 * shots while fire plays, during blends and while the clip is empty.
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
    internal sealed class MarksmanRifle : Gun {
        private static string _name = "Marksman Rifle";
        private static string _gunItemTextureName = "rifle_marksman";

        private static string _gunAnimationTextureName = "marksman_rifle_base";
        private static string _gunBoneName = "marksman_rifle_base";

        private BoneTransformation _gunTranformation;

        public MarksmanRifle() : base(_name, _gunItemTextureName) {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Rifles/MarksmanRifle/marksmanRifleDict");
            _gunTexture = _gunDictionary.Texture;

            _inFrontOfPlayer = false;
            // Update replaces this with (95, 3) each time, so this value holds only until the
            // first update.
            BulletSpawnOffset = new Vector2(75, 3);
            _hidesBackArm = true;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_556);
            SetAmmo(InventoryItemType.AMMO_556);

            NewInventoryItemType = InventoryItemType.MARKSMAN_RIFLE;

            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/MarksmanRifle/marksman_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/MarksmanRifle/marksman_rifle_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/MarksmanRifle/marksman_rifle_reload"));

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

        /// <summary>
        /// Blends into fire almost at once (0.01) instead of restarting it.
        /// </summary>
        public override void PlayFireAnimation(PlayerEntity playerEntity) {
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.01f);
        }

        /// <summary>
        /// Does no work, since every animation is registered in the constructor.
        /// </summary>
        protected override void LoadAnimations() {
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer) {
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }


        /// <summary>
        /// Only animationComplete is acted on; every other keyframe trigger is ignored.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            if (e.TriggerString != "animationComplete")
                return;
            //The reload and fire animations are done, go back to the idle.
            switch (_holdAnimationPlayer.CurrentAnimation) {
                case "fire":
                    // Reload returns at once on non-local copies, so for them an empty clip here
                    // starts no animation.
                    if (AmmoInClip <= 0) {
                        Reload();
                    } else {
                        if (_curPlayerEntity == SpaceGame._playerEntity)
                            SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);
                        // Playback speed is reset to normal before blending back to hold.
                        _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                    }
                    break;
                case "reload":
                    // Only ReloadEnd runs here; no blend to hold is started in this handler.
                    ReloadEnd();
                    break;
            }
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation,
            int shotType = 0) {
            AudioHandler.PlayPositionalSoundFX("marksman_rifle_fire", playerEntity.CurGlobalCenter);

            // Adds a uniform offset in [-Spread, Spread) to the bullet only; the muzzle flash
            // below ignores it.
            bulletRotation += (float) (MathUtils.random.NextDouble() * Spread*2 - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity,
                GunDamageModifier);

            // The flash direction is HoldRotation plus 270 degrees when flipped, or plus 90
            // otherwise, with each of the 3 or 4 particles varied by up to 17.5 degrees.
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

        }

        /// <summary>
        ///     Should be called at the end of a animation in which we want to insert the reloaded rounds.
        /// </summary>
        public override void Reload() {
            if (_curPlayerEntity != SpaceGame._playerEntity)
                return;
            // A partial clip with spare rounds sends RELOAD_SHELL and blends into reload. A full
            // clip sends HOLD and returns to hold. A partial clip with no spare rounds does
            // nothing.
            if (AmmoInClip < ClipSize) {
                if (GetAmmoRemaining(CurAmmoType) > 0) {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
                }
            }
            else {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);
                _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
            }
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch) {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        protected override bool AllowAttack(PlayerEntity playerEntity) {
            // No new shot is allowed while fire is current or blending in.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.TransitionAnimation == "fire")
                return false;
            if (AmmoInClip <= 0) {
                // An empty clip requests a reload only when reload is not already current or
                // blending in; the attack is refused either way, since the final check needs
                // rounds.
                if (_holdAnimationPlayer.CurrentAnimation != "reload" &&
                    _holdAnimationPlayer.TransitionAnimation != "reload") {
                    Reload();
                    return false;
                }
            }
            // Even with rounds loaded, any active blend still blocks the shot.
            return (AmmoInClip > 0) && !_holdAnimationPlayer.Transitioning;
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity) {
            base.Update(gameTime, map, playerEntity);
            // Resets the muzzle offset every frame, placing the spawn point 95 along the barrel.
            BulletSpawnOffset = new Vector2(95, 3);

            // Holding reload starts a reload only when the clip is not full and neither reload nor
            // fire is current or blending in.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload" && _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire") {
                Reload();
            }

            // Forces normal playback speed on every frame after the base update.
            _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
        }

        /// <summary>
        /// RELOAD_SHELL blends into reload over 0.3 and plays the shell-load sound. HOLD restores
        /// normal speed and blends to hold. transitionTime is ignored, other actions do nothing,
        /// and the base class is not called.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction,
            float transitionTime = .25f) {
            switch (weaponAction) {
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
