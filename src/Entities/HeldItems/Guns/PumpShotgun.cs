/*
 * Gives the pump shotgun a chamber state on top of Shotgun, so each shot leaves it unchambered and
 * a pump animation must finish before the next shot. Reloading goes one shell at a time. When the
 * reload animation completes it calls ReloadEnd, which adds a shell and calls Reload again, until
 * the clip is full or no spare shells remain, and then a pump or a hold follows. AllowAttack,
 * KeyframeTriggerEvent and Update decide what to do from the current and pending animation names.
 * A reload pressed during fire or pump is buffered in reloadRequest. Reload sends each step as a
 * WeaponAction over the network, and PerformWeaponAction plays the same animation and sound for
 * each of those actions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Demina;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Audio;
using SignsOfLife.Particles;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    sealed class PumpShotgun : Shotgun
    {
        /// <summary>
        /// True when a shell is ready to fire. AllowAttack clears it once a fire animation is
        /// current or pending, and Reload clears it when the clip is empty. It is set again only
        /// when a pump animation completes.
        /// </summary>
        bool _chambered;
        /// <summary>
        /// Holds a buffered reload press. Update sets it while reload is held during a fire, pump
        /// or reload animation, and runs the reload once none of them is current or pending. Each
        /// local Reload clears it.
        /// </summary>
        bool reloadRequest;

        static String _name = "Pump Action Shotgun";
        static String _gunItemTextureName = "shotgun_pistolgrip";
        static String _gunAnimationTextureName = "pump_shotgun";
        static String _gunBoneName = "shotgun";

        public PumpShotgun()
            : base(_name, _gunItemTextureName, _gunAnimationTextureName, _gunBoneName)
        {
            // Looks up this gun's region in the texture dictionary under the animation texture
            // name, so _gunTextureBounds is the pump_shotgun entry.
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/PumpShotgun/pumpShotgunDict");
            _gunTexture = _gunDictionary.Texture;
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunAnimationTextureName];
            _inFrontOfPlayer = false;
            // Starts chambered, so the first shot needs no pump.
            _chambered = true;

            BulletSpawnOffset = new Vector2(65, -3);

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_SHOTGUNSHELL);

            SetAmmo(InventoryItemType.AMMO_SHOTGUNSHELL);

            NewInventoryItemType = InventoryItemType.PUMP_SHOTGUN;

            StartHoldAnimation();

            // Passes the origin bone and the six man_ arm and hand bones to hide; CombatSMG and
            // Lanchester pass the same seven names.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/PumpShotgun/shotgun_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/PumpShotgun/shotgun_default"));
            AddAnimation("pump", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/PumpShotgun/shotgun_pump"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/PumpShotgun/shotgun_loadShell"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // Reads the bone named by the static _gunBoneName, which holds the same value the
            // constructor passed to Shotgun as GunBoneName.
            int boneTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);

            _gunTranformation = holdAnimationPlayer.BoneTransformations[boneTransformIndex];
        }

        /// <summary>
        /// Replaces Shotgun's handler without calling it, so the hold transition and post-reload
        /// cooldown set there do not run for this gun. A finished fire moves to a reload when the
        /// clip is empty and to a pump otherwise. A finished reload loads one shell through
        /// ReloadEnd, and a finished pump returns to hold and rechambers.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (AmmoInClip <= 0)
                        Reload();
                    else
                        Pump();
                } else if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    ReloadEnd();
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "pump")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    _chambered = true;
                }
            }
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Shotgun.Fire spawns the pellets and the muzzle flash; shotType is passed as 0
            // whatever the caller gave.
            base.Fire(playerEntity, map, bulletSpawnLocation, bulletRotation, 0);

            AudioHandler.PlayPositionalSoundFX("shotgunblast", playerEntity.CurGlobalCenter, 0f);
        }

        public override void Reload()
        {
            // Only the local player's gun runs this logic; for any other player the method returns
            // at once.
            if (_curPlayerEntity != SpaceGame._playerEntity) {
                return;
            }

            // Clearing here means a buffered press is used up by whichever Reload starts next,
            // whether it comes from Update, AllowAttack or a completed animation.
            reloadRequest = false;

            // An empty clip holds no chambered shell, so a pump will be needed once shells are
            // loaded.
            if (AmmoInClip <= 0)
            {
                _chambered = false;
            }

            // Trace with ClipSize 6 from an empty clip: this branch starts a reload, and its
            // completion calls ReloadEnd, which sets AmmoInClip to 1 and calls back here. The
            // cycle repeats until AmmoInClip reaches 6, and then the !_chambered branch below
            // pumps.
            if (AmmoInClip < ClipSize)
            {
                // Loads another shell only while the count from GetAmmoRemaining exceeds the clip.
                // Otherwise the gun returns to hold with _chambered unchanged, so a partly loaded,
                // unchambered gun is pumped by AllowAttack before its next shot.
                if (GetAmmoRemaining(CurAmmoType) - AmmoInClip > 0)
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                    {
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);
                    }

                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.3f);

                    AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter, 0f);
                }
                else
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                    {
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);
                    }

                    _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                }
            }
            else if (AmmoInClip < ClipSize && _chambered)
            {
                if (GetAmmoRemaining(CurAmmoType) - AmmoInClip > 0)
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                    {
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);
                    }

                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.3f);

                    AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter, 0f);
                }
                else
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                    {
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);
                    }

                    _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                }
            }
            else if (!_chambered)
            {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                {
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.PUMP);
                }

                Pump();
            } else
            {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                {
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);
                }

                _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
            }
        }

        /// <summary>
        /// Only the local player's clip gains the shell. The Reload call that follows either loads
        /// the next shell or finishes with a pump or a hold.
        /// </summary>
        public override void ReloadEnd()
        {
            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                AmmoInClip += 1;
            }

            Reload();
        }

        /// <summary>
        /// Leaves _chambered alone: the pump branch of KeyframeTriggerEvent sets it when the
        /// animation completes, and Update plays the pump at double speed.
        /// </summary>
        private void Pump()
        {
            _holdAnimationPlayer.TransitionToAnimation("pump", 0.1f);

            AudioHandler.PlayPositionalSoundFX("pump", _curPlayerEntity.CurGlobalCenter, 0f);
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the whole skeletal hold animation instead of the single sprite Shotgun draws
            // at the gun bone.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Finding fire current or pending here is what clears the chamber, so the gun needs a
            // pump before its next shot.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.TransitionAnimation == "fire")
            {
                _chambered = false;

                return false;
            } else if (_holdAnimationPlayer.CurrentAnimation == "pump" || _holdAnimationPlayer.TransitionAnimation == "pump")
            {
                return false;
            }
            else if (AmmoInClip <= 0)
            {
                // With && this is false when either current or transition is "reload", so a
                // reload already playing or pending is not restarted.
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                    return false;
                }
            } else if (_chambered == false && AmmoInClip > 0)
            {
                Pump();

                return false;
            }

            // Reached with ammo and a chambered shell, or with an empty clip while a reload is
            // already playing or pending, which yields false; any transition in progress also
            // blocks the shot.
            return AmmoInClip > 0 && _holdAnimationPlayer.Transitioning == false;
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // A reload press during a fire, pump or reload animation is stored in reloadRequest
            // rather than acted on. The next branch runs it once none of the three is current or
            // pending.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload"
                    && _holdAnimationPlayer.CurrentAnimation != "pump" && _holdAnimationPlayer.TransitionAnimation != "pump"
                    && _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire")
                    Reload();
                else if (AmmoInClip < ClipSize)
                    reloadRequest = true;
            }
            else if (reloadRequest && AmmoInClip < ClipSize && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload"
                && _holdAnimationPlayer.CurrentAnimation != "pump" && _holdAnimationPlayer.TransitionAnimation != "pump"
                && _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire")
            {
                Reload();
            }

            // Pump plays at double speed, and every other animation is reset to normal speed on
            // each update.
            if (_holdAnimationPlayer.CurrentAnimation == "pump")
            {
                _holdAnimationPlayer.PlaySpeedMultiplier = 2f;
            } else
            {
                _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
            }
        }

        /// <summary>
        /// Plays the same animation and sound as the matching branch of Reload, without changing
        /// ammo or sending a network action.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            switch (weaponAction)
            {
                case WeaponAction.RELOAD_SHELL:
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.3f);
                    AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter, 0f);
                    break;
                case WeaponAction.PUMP:
                    Pump();
                        break;
                case WeaponAction.HOLD:
                    {
                        _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
