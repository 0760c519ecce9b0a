/*
 * Implements a single-shot rifle directly on Gun and runs its own fire, reload and hold cycle
 * through the hold animation player. When a clip reports animationComplete, KeyframeTriggerEvent
 * either starts a reload (empty clip) or returns to hold after a shot, and calls ReloadEnd after a
 * reload. Reloads and hold transitions are started only for the local player, who also broadcasts
 * the matching WeaponAction over the Steam network. PerformWeaponAction plays those same actions
 * from a WeaponAction value. Update lets a held reload key keep starting reloads while the clip is
 * not full.
 */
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
    sealed class SmallGameRifle : Gun
    {
        static string _name = "Small Game Rifle";
        static string _gunItemTextureName = "rifle_small_game";

        /// <summary>
        /// Gun bone transform cached by CalculateHeldItemPositions.
        /// </summary>
        private BoneTransformation _gunTranformation;
        static string _gunBoneName = "small_game_rifle_base";

        public SmallGameRifle(): base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Rifles/smallGameRifle/smallGameRifleDict");
            _gunTexture = _gunDictionary.Texture;

            _inFrontOfPlayer = false;

            BulletSpawnOffset = new Vector2(85, 3);

            _hidesBackArm = true;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_22LR);

            SetAmmo(InventoryItemType.AMMO_22LR);

            NewInventoryItemType = InventoryItemType.SMALL_GAME_RIFLE;
            // The clips are registered here in the constructor before StartHoldAnimation is
            // called.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/smallGameRifle/small_game_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/smallGameRifle/small_game_rifle_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/smallGameRifle/small_game_rifle_reload"));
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
            // Only the end of a clip is handled; other trigger strings are ignored and the base
            // handler is not called.
            if (e.TriggerString == "animationComplete")
            {
                switch (_holdAnimationPlayer.CurrentAnimation)
                {
                case "fire":
                    // If the shot emptied the clip, the rifle goes straight into a reload instead
                    // of back to hold.
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                    }
                    else
                    {
                        // Only the local player's gun broadcasts the state change.
                        if (_curPlayerEntity == SpaceGame._playerEntity)
                            SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);

                        _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                    }
                    break;

                case "reload":
                    // When the reload clip finishes, control passes to ReloadEnd; no hold
                    // transition is started here.
                    ReloadEnd();
                    break;

                default: break;
                }
            }
        }


        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("small_game_rifle_fire", playerEntity.CurGlobalCenter);

            // Adds uniform noise in [-Spread, Spread) to the aim. For example, Spread 0.05 and a
            // draw of 0.75 add +0.025.
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // The flash angle comes from the player's hold rotation, not from the spread-adjusted
            // bullet rotation. It adds 90 degrees when facing normally and 270 when flipped, so a
            // hold rotation of 0 gives 90 degrees (about 1.571 rad).
            float ang = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
                ang += 270;
            else
                ang += 90;
            ang = (float)GeomUtils.DegreeToRadian(ang);

            // 3 or 4 half-scale particles are spawned, each within ±17.5 degrees of that angle.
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
            // Reloads start only for the local player; for any other player the checks below are
            // never reached.
            if(_curPlayerEntity != SpaceGame._playerEntity)
                return;

            // If the clip is not full and reserve ammo remains, the gun broadcasts RELOAD_SHELL
            // and starts the reload clip. If the clip is not full and there is no reserve, nothing
            // happens. A full clip returns to hold instead.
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
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // No shot while the fire clip is playing or being transitioned to.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.TransitionAnimation == "fire")
                return false;

            // An empty clip starts a reload on the first refused attempt. Later attempts during
            // that reload fall through and are refused by the final check.
            if (AmmoInClip <= 0)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                    return false;
                }
            }

            // Attacks are also refused during any animation transition, such as the 0.15 s blend
            // back to hold.
            return (AmmoInClip > 0 && !_holdAnimationPlayer.Transitioning);
        }


        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Holding the reload key starts a reload whenever the clip is not full and neither
            // fire nor reload is current or pending. After each reload ends, the next Update can
            // start another while the key is still held.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize &&
                _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload" &&
                _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire")
            {
                Reload();
            }

            // Playback speed is reset to normal every frame, after base.Update has run.
            _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
        }


        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = .25f)
        {
            // RELOAD_SHELL plays the reload clip over 0.30 s with a shell-loading sound at the
            // player's center. HOLD restores normal speed and returns to hold. Any other action
            // does nothing here.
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
