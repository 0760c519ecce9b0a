/*
 * Implements a rifle directly on Gun that loads several 9mm ammo kinds and crawler darts, with a
 * fire, reload and hold cycle driven by animationComplete triggers from the hold animation player.
 * Its secondary attack is a rate-limited alternate shot. SecondaryAttackUpdate places the muzzle
 * from the player's front upper arm bone and hold rotation, temporarily swaps in the alternate
 * spread, calls Fire, and then lowers HandlingPercent by a kick amount. Reloads and hold
 * transitions start only for the local player and are broadcast as WeaponAction values, which
 * PerformWeaponAction turns into animation changes. Update keeps starting reloads while the reload
 * key is held.
 */
using System;
using Newtonsoft.Json;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Audio;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    sealed class SubsonicRifle : Gun
    {
        static string _name = "Subsonic Rifle";
        static string _gunItemTextureName = "rifle_subsonic";

        /// <summary>
        /// Gun bone transform cached by CalculateHeldItemPositions.
        /// </summary>
        private BoneTransformation _gunTranformation;
        static string _gunAnimationTextureName = "subsonic_rifle_base";
        static string _gunBoneName = "subsonic_rifle_base";

        public SubsonicRifle(): base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Rifles/SubsonicRifle/subsonicRifleDict");
            _gunTexture = _gunDictionary.Texture;

            _inFrontOfPlayer = false;

            BulletSpawnOffset = new Vector2(75, 3);

            _hidesBackArm = true;

            // Four ammo types can be loaded; plain 9mm is selected at the start.
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_HIGHVELOCITY);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_RICOCHET);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRAWLER_DART);

            SetAmmo(InventoryItemType.AMMO_9MM);

            NewInventoryItemType = InventoryItemType.SUBSONIC_RIFLE;
            // The clips are registered in the constructor before StartHoldAnimation is called.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/SubsonicRifle/subsonic_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/SubsonicRifle/subsonic_rifle_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/SubsonicRifle/subsonic_rifle_reload"));
            StartHoldAnimation();


            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            // A 0.01 s transition makes the fire clip start almost at once.
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.01f);
        }

        protected override void LoadAnimations()
        {
            //Override Gun
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int gunTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[gunTransformIndex];

        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // When a clip ends, a finished shot either starts a reload (clip empty) or broadcasts
            // HOLD and returns to hold. A finished reload calls ReloadEnd and blends back to hold
            // over 0.25 s.
            if (e.TriggerString == "animationComplete")
            {
                switch (_holdAnimationPlayer.CurrentAnimation)
                {
                case "fire":
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                    }
                    else
                    {
                        if (_curPlayerEntity == SpaceGame._playerEntity)
                            SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);

                        _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                    }
                    break;

                case "reload":
                    ReloadEnd();
                    TransitionHoldAnimation(0.25f);
                    break;

                default: break;
                }
            }

            // The base handler runs for every trigger, including those handled above.
            base.KeyframeTriggerEvent(sender, e);
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);

            // Pressing secondary fire with an empty clip plays a dry-fire click, for the local
            // player only, after the base start logic has run.
            if (_curPlayerEntity == SpaceGame._playerEntity && AmmoInClip <= 0)
            {
                AudioHandler.PlayPositionalSoundFX("gun_dry_fire", playerEntity.CurGlobalCenter);
            }
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            // Only the local player fires the alternate shot here; other players learn of it
            // through SendPlayerGunFire.
            if (playerEntity != SpaceGame._playerEntity)
                return;

            // _curFireTime must reach _altFireDelay between alternate shots. The timer resets
            // after each shot and also when AllowAttack refuses, so a refused attempt restarts the
            // wait.
            if (_curFireTime < _altFireDelay)
                return;
            else
            {
                if (!AllowAttack(playerEntity))
                {
                    _curFireTime = 0;
                    return;
                }

                if (AmmoInClip <= 0)
                    return;

                Map map = playerEntity.GetMap();

                _curFireTime = 0;

                // The muzzle base point is the front upper arm bone position plus the player's
                // position and animation offset. Its X is subtracted when facing normally and
                // added when flipped.
                int bulletSpawnPointIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
                Vector2 firedPoint = playerEntity._animationPlayer.BoneTransformations[bulletSpawnPointIndex].Position;
                float firedPointY = playerEntity.Y + playerEntity._animationOffsetY + firedPoint.Y;
                float firedPointAngle = playerEntity.HoldRotation;
                float firedPointX;
                if (!playerEntity.IsFlipped)
                {
                    firedPointX = playerEntity.X + playerEntity._animationOffsetX - firedPoint.X;
                }
                else
                {
                    firedPointX = playerEntity.X + playerEntity._animationOffsetX + firedPoint.X;
                }
                // Mirrors the muzzle offset (X negated when flipped, Y always negated), then
                // rotates it by the hold angle. For example, offset (75, 0) at angle 0 gives (75,
                // 0) unflipped and (-75, 0) flipped.
                Matrix worldmatrix = Matrix.CreateScale(1 * (playerEntity.IsFlipped ? -1 : 1), -1, 1);
                worldmatrix *= Matrix.CreateRotationZ(firedPointAngle);
                Vector2 bulletSpawnLocation = Vector2.Transform(this.BulletSpawnOffset, worldmatrix);

                // When not flipped, the firing angle is turned by half a turn (π) before use.
                if (!playerEntity.IsFlipped)
                    firedPointAngle -= (float)(Math.PI);
                bulletSpawnLocation.X += firedPointX;
                bulletSpawnLocation.Y += firedPointY;

                // The clip count drops before Fire, and ConsumeAmmo(1) is called after it.
                AmmoInClip -= 1;

                // Spread is replaced by the alternate spread only for this Fire call and restored
                // afterwards, so primary shots keep their own value.
                double origSpread = Spread;
                Spread = GetSpread(AltMinSpread, AltMaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier);
                // Recoil posture is set only when AltRecoilOnFire is on.
                if (AltRecoilOnFire)
                    RecoilPosture = true;
                Fire(playerEntity, map, bulletSpawnLocation, firedPointAngle);
                ConsumeAmmo(1);
                PlayFireAnimation(_curPlayerEntity);
                SteamNetworkClient.SendPlayerGunFire(playerEntity, map, bulletSpawnLocation, firedPointAngle);

                Spread = origSpread;
                // Each alternate shot lowers handling by a quarter of AltKickVal, with a floor of
                // 0. With AltKickVal 1, handling of 0.6 becomes 0.35 and handling of 0.2 becomes
                // 0.
                HandlingPercent -= (0.25f * AltKickVal);

                if (HandlingPercent < 0f)
                    HandlingPercent = 0f;
            }
        }


        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("subsonic_rifle_fire_edit", playerEntity.CurGlobalCenter);

            // The fire sound plays at the player's center, then uniform noise in [-Spread, Spread)
            // is added to the bullet's rotation.
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // The flash angle is the hold rotation plus 90 degrees, or plus 270 when flipped, and
            // ignores spread. 3 or 4 half-size particles fan out within ±17.5 degrees of it.
            float ang = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
                ang += 270;
            else
                ang += 90;
            ang = (float)GeomUtils.DegreeToRadian(ang);

            int particleCount = MathUtils.random.Next(3, 5);
            for (int i = 0; i < particleCount; ++i)
            {
                float totalOffset = 35;
                float instanceRot = (float)GeomUtils.DegreeToRadian(
                    (float)(MathUtils.random.NextDouble() * totalOffset) - totalOffset / 2
                    );

                MuzzleFlashParticle mp = new MuzzleFlashParticle(bulletSpawnLocation, ang + instanceRot, new Vector2(0.5f, 0.5f), 75);
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                mp.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(mp);
            }
        }

        public override void Reload()
        {
            // Reloading is started only for the local player. A non-full clip with reserve ammo
            // broadcasts RELOAD_SHELL and plays the reload clip. A full clip broadcasts HOLD and
            // returns to hold. No reserve ammo leaves the state unchanged.
            if(_curPlayerEntity != SpaceGame._playerEntity)
                return;

            if (AmmoInClip < ClipSize)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);

                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
                }
            }
            else
            {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);

                _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
            }
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // The whole gun rig is drawn through the hold animation player, with a white tint and
            // no extra offset.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // The fire clip playing does not by itself block an attack here; only an empty clip or
            // a running transition does. An empty clip that is not already reloading starts a
            // reload and refuses this attempt.
            if (AmmoInClip <= 0)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                    return false;
                }
            }

            return (AmmoInClip > 0 && !_holdAnimationPlayer.Transitioning);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);


            // The muzzle offset is set to (75, 0) every frame, so the constructor's (75, 3) holds
            // only until the first Update.
            BulletSpawnOffset = new Vector2(75, 0);

            // While the reload key is held and the clip is not full, a reload starts once neither
            // fire nor reload is current or pending.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize &&
                _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload" &&
                _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire")
            {
                Reload();
            }

            _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
        }


        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = .25f)
        {
            // RELOAD_SHELL plays the reload clip over 0.30 s with the shell-loading sound at the
            // player's center. HOLD restores normal speed and blends to hold over 0.15 s. Other
            // actions are ignored.
            switch (weaponAction)
            {
                case WeaponAction.RELOAD_SHELL:
                {
                    _holdAnimationPlayer.TransitionToAnimation("reload", .30f);
                    AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
                    break;
                }
                case WeaponAction.HOLD:
                {
                    _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                    _holdAnimationPlayer.TransitionToAnimation("hold", .15f);
                    break;
                }
            }
        }

    }
}
