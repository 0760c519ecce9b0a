/*
 * Runs a rifle that must have a round chambered before it fires. Its state is the _chambered flag
 * together with the hold animation player's current and pending animation. While the fire
 * animation plays, AllowAttack marks the chamber spent. When the fire animation ends, the gun
 * either starts a reload or plays the "pump" animation, and the end of pump or reload sets the
 * flag again. Reload decisions are made only for the local player and sent as RELOAD_SHELL, PUMP
 * or HOLD actions, which PerformWeaponAction plays back as animations and sounds.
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

namespace SignsOfLife.Entities.HeldItems.Guns
{
    sealed class HuntingRifle : Gun
    {
        private static string _name = "Hunting Rifle";
        private static string _gunItemTextureName = "rifle_hunting";
        private static string _gunAnimationTextureName = "marksman_rifle_base";
        private static string _gunBoneName = "hunting_rifle_base";

        /// <summary>
        /// True when a round is ready to fire. It is cleared during the fire animation or when
        /// Reload finds the clip empty, and set when the reload or pump animation ends.
        /// </summary>
        private bool _chambered;

        private bool reloadRequest;

        /// <summary>
        /// Gun bone transform refreshed by CalculateHeldItemPositions.
        /// </summary>
        private BoneTransformation _gunTranformation;

        public HuntingRifle() : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Rifles/HuntingRifle/huntingRifleDict");
            _gunTexture = _gunDictionary.Texture;
            _inFrontOfPlayer = false;
            _chambered = true;
            BulletSpawnOffset = new Vector2(95, 3);
            _hidesBackArm = true;
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_308);
            SetAmmo(InventoryItemType.AMMO_308);
            NewInventoryItemType = InventoryItemType.HUNTING_RIFLE;
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/HuntingRifle/hunting_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/HuntingRifle/hunting_rifle_idle"));
            AddAnimation("pump", ContentHandler.GetAnimation("Weapons/Guns/Rifles/HuntingRifle/hunting_rifle_chamberRound"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/HuntingRifle/hunting_rifle_reload"));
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
        /// The 0.01 blend starts the fire animation almost at once. AllowAttack then sees fire as
        /// current or pending and refuses shots until it ends.
        /// </summary>
        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.01f);
        }

        /// <summary>
        /// This override is empty; all of this gun's animations are added in the constructor.
        /// </summary>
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
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    // The end of the fire animation picks the next step: an empty clip goes to
                    // Reload, otherwise the pump animation chambers the next round.
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                    }
                    else
                    {
                        Pump();
                    }
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    ReloadEnd();
                    // A finished reload also chambers a round, so no pump follows it.
                    _chambered = true;
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "pump")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold");
                    _chambered = true;
                }
            }
            // Every trigger, whether handled above or not, is also passed to the base handler.
            base.KeyframeTriggerEvent(sender, e);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation,
            int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("hunting_rifle_fire", playerEntity.CurGlobalCenter);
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
        /// Only the local player's gun decides, based on clip and chamber state. An empty clip
        /// first marks the chamber empty. A clip below ClipSize with reserve ammo plays the reload.
        /// A full clip pumps if unchambered or returns to hold if chambered. A clip below ClipSize
        /// with no reserve runs no branch and leaves the animation as it is. Each chosen step is
        /// also sent through the network client.
        /// </summary>
        public override void Reload()
        {
            if (_curPlayerEntity != SpaceGame._playerEntity)
            {
                return;
            }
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
                // The play speed is set to 1 before returning to hold, as the HOLD action does in
                // PerformWeaponAction.
                _holdAnimationPlayer.PlaySpeedMultiplier = 1;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
            }
        }

        /// <summary>
        /// Starts the chambering animation and its sound at the owner's position. _chambered is set
        /// only when this animation ends, not here.
        /// </summary>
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
        /// The checks run in order and the first match decides. While fire is current or pending,
        /// the chamber is marked spent; this is how a shot empties it. Pump refuses. An empty clip
        /// starts a reload unless one is already current or pending. An unchambered gun with rounds
        /// pumps and refuses. Otherwise a shot needs rounds in the clip and no transition in
        /// progress. Example: clip 3, chambered, idle gives true; the next call during fire sets
        /// _chambered false.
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
            // Holding reload tops up the clip only when no reload, pump or fire animation is
            // current or pending. A press during those is ignored, not queued.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload" && _holdAnimationPlayer.CurrentAnimation != "pump" && _holdAnimationPlayer.TransitionAnimation != "pump" &&
                    _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire")
                {
                    Reload();
                }
            }
            // The play speed is forced back to 1 every frame after the base update.
            _holdAnimationPlayer.PlaySpeedMultiplier = 1;
        }

        /// <summary>
        /// Handles the RELOAD_SHELL, PUMP and HOLD actions that Reload sends through the network
        /// client. Each one plays the matching animation, and RELOAD_SHELL also plays the shell
        /// sound. Other actions are not handled, and the base version is not called.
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
