/*
 * Runs a lever-action rifle that loads one round per reload animation and must be cocked before
 * each shot. When the reload animation ends, ReloadEnd adds a round and calls Reload again. The
 * shell load therefore repeats until the clip is full or the reserve runs out; a full, unchambered
 * clip then goes to the cocking ("pump") animation, whose end marks the chamber ready and returns
 * to hold. AllowAttack spends the chamber while fire plays and cocks or reloads as needed. A
 * reload press during fire, cocking or reloading is kept in reloadRequest and carried out by
 * Update once the gun is free.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    sealed class LeverActionRifle : Gun
    {
        private static string _name = "Lever Action Rifle";
        private static string _gunItemTextureName = "rifle_lever_action";
        private static string _gunAnimationTextureName = "lever_action_rifle_base";
        private static string _gunBoneName = "lever_action_rifle_base";

        /// <summary>
        /// True when a round is ready to fire. It is cleared while the fire animation plays or when
        /// Reload finds the clip empty, and set again only by the end of the pump animation.
        /// </summary>
        private bool _chambered;

        /// <summary>
        /// Update sets this when reload is held during a fire, pump or reload animation, and Reload
        /// clears it. While it is set, Update calls Reload once none of those animations is current
        /// or pending.
        /// </summary>
        private bool reloadRequest;

        private BoneTransformation _gunTranformation;

        public LeverActionRifle() : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/PumpShotgun/pumpShotgunDict");
            _gunTexture = _gunDictionary.Texture;
            _inFrontOfPlayer = false;
            _chambered = true;
            BulletSpawnOffset = new Vector2(75, 3);
            _hidesBackArm = true;
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_45ACP);
            SetAmmo(InventoryItemType.AMMO_45ACP);
            NewInventoryItemType = InventoryItemType.LEVER_ACTION_RIFLE;
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/LeverActionRifle/lever_action_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/LeverActionRifle/lever_action_rifle_idle"));
            AddAnimation("pump", ContentHandler.GetAnimation("Weapons/Guns/Rifles/LeverActionRifle/lever_action_rifle_cock"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/LeverActionRifle/lever_action_rifle_reloadSingle"));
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
        /// The near-instant blend starts the fire animation at once. AllowAttack refuses shots
        /// while it is current or pending.
        /// </summary>
        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.01f);
        }

        protected override void LoadAnimations()
        {
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                // Fire and pump use the end of their animation to move on. No base handler is
                // called for any trigger.
                switch (_holdAnimationPlayer.CurrentAnimation)
                {
                    case "fire":
                        if (AmmoInClip <= 0)
                        {
                            Reload();
                            return;
                        }
                        else
                        {
                            Pump();
                            return;
                        }
                    case "reload":
                        // ReloadEnd loads a round and calls Reload, which picks another shell
                        // load, the cocking animation or hold.
                        ReloadEnd();
                        break;
                    case "pump":
                        _holdAnimationPlayer.TransitionToAnimation("hold");
                        _chambered = true;
                        break;
                }
            }
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation,
            int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("lever_action_rifle_fire", playerEntity.CurGlobalCenter);
            // The spread offset is uniform in [-Spread, Spread) and is added before the projectile
            // is created.
            bulletRotation += (float)((MathUtils.random.NextDouble() * (Spread * 2)) - Spread);
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            float trueRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
            {
                trueRotation += 270;
            }
            else
            {
                trueRotation += 90;
            }
            trueRotation = (float)GeomUtils.DegreeToRadian(trueRotation);
            // 3 or 4 flash particles spawn, since the upper bound of Next is excluded. Each is
            // turned by up to 17.5 degrees either side of the flash direction.
            int numFlashParticles = MathUtils.random.Next(3, 5);
            for (int i = 0; i < numFlashParticles; i++)
            {
                float angleSpan = 35;
                float randomAngle = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * angleSpan) - angleSpan / 2);
                var p = new MuzzleFlashParticle(bulletSpawnLocation, trueRotation + randomAngle, new Vector2(0.5f, 0.5f), 75);
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                p.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(p);
            }
        }

        /// <summary>
        /// Only the local player's gun acts, and clearing reloadRequest means this call fulfils any
        /// queued press. A clip below ClipSize with reserve plays one shell load. A full clip cocks
        /// if unchambered or returns to hold if chambered. A clip below ClipSize with no reserve
        /// does nothing. Example with ClipSize 3 from empty: load to 1, load to 2, load to 3, then
        /// Pump; when pump ends the gun is chambered and in hold.
        /// </summary>
        public override void Reload()
        {
            if (_curPlayerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            reloadRequest = false;
            if (AmmoInClip <= 0)
            {
                _chambered = false;
            }
            if (AmmoInClip < ClipSize)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                    {
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);
                    }
                    _holdAnimationPlayer.TransitionToAnimation("reload");
                }
            }
            else if (AmmoInClip >= ClipSize && !_chambered)
            {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                {
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.PUMP);
                }
                Pump();
            }
            else if (AmmoInClip >= ClipSize && _chambered)
            {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                {
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);
                }
                _holdAnimationPlayer.PlaySpeedMultiplier = 1;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
            }
        }

        /// <summary>
        /// Finishes one shell load. Only the local player's clip gets the round and the sound, then
        /// Reload continues the loop. On other clients Reload returns at once, so there the next
        /// shell load comes from a RELOAD_SHELL action.
        /// </summary>
        public override void ReloadEnd()
        {
            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                AmmoInClip += 1;
                AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
            }
            Reload();
        }

        private void Pump()
        {
            _holdAnimationPlayer.TransitionToAnimation("pump");
            AudioHandler.PlayPositionalSoundFX("lever_action_rifle_reload", _curPlayerEntity.CurGlobalCenter);
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }


        /// <summary>
        /// A round already in the clip lets a shot through while a reload animation is current: if
        /// the chamber is ready and no transition runs, true is returned. If the chamber is empty,
        /// the cocking animation replaces the reload.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.TransitionAnimation == "fire")
            {
                _chambered = false;
                return false;
            }
            if (_holdAnimationPlayer.CurrentAnimation == "pump" || _holdAnimationPlayer.TransitionAnimation == "pump")
            {
                return false;
            }
            // The empty-clip reload starts unless a reload is already playing or pending, and
            // returns false. Shots with rounds loaded go on to the chamber check below.
            if (AmmoInClip <= 0)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                    return false;
                }
            }
            if (!_chambered && AmmoInClip > 0)
            {
                Pump();
                return false;
            }
            return AmmoInClip > 0 && !_holdAnimationPlayer.Transitioning;
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            // Holding reload with a clip below ClipSize reloads at once when no reload, pump or
            // fire animation is current or pending. Otherwise the press is queued in
            // reloadRequest.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload" && _holdAnimationPlayer.CurrentAnimation != "pump" && _holdAnimationPlayer.TransitionAnimation != "pump" &&
                    _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire")
                {
                    Reload();
                }
                else if (AmmoInClip < ClipSize)
                {
                    reloadRequest = true;
                }
            }
            else if (reloadRequest && AmmoInClip < ClipSize && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload" && _holdAnimationPlayer.CurrentAnimation != "pump" && _holdAnimationPlayer.TransitionAnimation != "pump" &&
                _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire")
            {
                Reload();
            }
            // The play speed is forced back to 1 every frame after the base update.
            _holdAnimationPlayer.PlaySpeedMultiplier = 1;
        }

        /// <summary>
        /// Handles the RELOAD_SHELL, PUMP and HOLD actions that Reload sends through the network
        /// client. Each RELOAD_SHELL plays one shell load with its sound, PUMP cocks, and HOLD
        /// returns to idle. Other actions are not handled, and the base version is not called.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25F)
        {
            switch (weaponAction)
            {
                case WeaponAction.RELOAD_SHELL:
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.3F);
                    AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
                    break;
                case WeaponAction.PUMP:
                    Pump();
                    break;
                case WeaponAction.HOLD:
                    _holdAnimationPlayer.PlaySpeedMultiplier = 1;
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                    break;
            }
        }
    }
}
