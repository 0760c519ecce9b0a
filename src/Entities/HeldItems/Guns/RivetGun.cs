/*
 * Fires rivets as projectile items from a held, animated weapon, and marks how many rivets the
 * clip has used by swapping the texture on a "rivet_brace" bone. The current clip of the animation
 * player tracks firing, reloading or holding, keyframe triggers advance it, and AllowAttack
 * refuses shots during the fire and reload clips, crossfades and the post-reload delay. Fire
 * spends one rivet of the chosen type from the inventory only when the wielder is the local
 * player, and every shot updates the brace texture. Reload removes the brace override before the
 * reload clip starts.
 */
using System;
using System.Collections.Generic;
using Demina;
using log4net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items.Explosives;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items.Materials;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class RivetGun : Gun
    {
        protected string _gunBoneName = "rivet_gun_base";
        protected BoneTransformation _gunTransformation;
        private int _curDelayAfterReload;
        private int _delayAfterReload = 200;
        private static string _name = "Rivet Gun";
        private static string _gunItemTextureName = "rivet_gun";
        /// <summary>
        /// Brace texture names indexed by rivets used from the clip. Index 0 is "rivet_brace" and
        /// index n is "rivet_brace_n", up to 9, and Fire picks one after each shot.
        /// </summary>
        private List<string> _rivetBraceTextures = new List<string>() { "rivet_brace", "rivet_brace_1", "rivet_brace_2", "rivet_brace_3", "rivet_brace_4", "rivet_brace_5", "rivet_brace_6", "rivet_brace_7", "rivet_brace_8", "rivet_brace_9" };

        public RivetGun()
            : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/HeavyWeapons/EggGun/eggGunDict");
            _gunTexture = _gunDictionary.Texture;

            FireDelay = 100;
            ReloadSpeed = 00;

            PossibleActualAmmoType.Add(InventoryItemType.RIVET_TIN);
            PossibleActualAmmoType.Add(InventoryItemType.RIVET_STEEL);

            // Steel rivets are selected first, and tin rivets are also accepted.
            SetAmmo(InventoryItemType.RIVET_STEEL);

            BulletSpawnOffset = new Vector2(29, 0);
            NewInventoryItemType = InventoryItemType.RIVET_GUN;
            _hidesBackArm = true;

            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/RivetGun/rivet_gun_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/RivetGun/rivet_gun_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/RivetGun/rivet_gun_reload"));
            _holdAnimationPlayer.StartAnimation("hold", false);

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        /// <summary>
        /// Handles "animationComplete", which ends the fire or reload clip, and "recoilStart",
        /// which sets the recoil pose. Other trigger strings do nothing.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {

                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                        // A local player out of spare rivets gets no reload clip from Reload, so
                        // the gun is sent to hold here instead of staying in "fire".
                        if (_curPlayerEntity == SpaceGame._playerEntity && GetAmmoRemaining(CurAmmoType) <= 0)
                        {
                            _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                        }
                    }
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    }
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    // ReloadEnd refills the clip only once the reload clip finishes, and the 200
                    // ms delay then keeps AllowAttack refusing shots.
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    _curDelayAfterReload = _delayAfterReload;
                }


            }
            else if(e.TriggerString == "recoilStart") {
                RecoilPosture = true;
            }
        }

        /// <summary>
        /// Runs the base reload and clears the brace override, then starts the reload clip directly
        /// with no crossfade. For the local player the clip starts only when rivets of the current
        /// type remain; for other players it always starts.
        /// </summary>
        public override void Reload()
        {
            base.Reload();
            // Cleared before the ammo check, so the per-shot brace texture is dropped whether or
            // not the reload clip then plays.
            _holdAnimationPlayer.ClearBoneTextureOverrides();

            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    _holdAnimationPlayer.StartAnimation("reload", true);
                }
            }
            else
            {
                _holdAnimationPlayer.StartAnimation("reload", true);
            }
        }

        /// <summary>
        /// Also lowers _curDelayAfterReload by the frame's milliseconds without clamping. Values
        /// below zero are harmless, because AllowAttack only tests for a value above zero.
        /// </summary>
        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // A held reload key only acts on a clip that is not full. Checking the crossfade
            // target too stops Reload from being called again every frame while the key is held.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                }
            }

            // bullet cool down stuffads
            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;
        }

        /// <summary>
        /// After the base handling, a settled "fire" clip is left at once: an empty clip goes to
        /// Reload and otherwise the gun crossfades back to hold.
        /// </summary>
        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.HandleAnimations(gameTime, playerEntity);

            // switch from fire animation to hold animation automatically
            if (_holdAnimationPlayer.CurrentAnimation == "fire" && !_holdAnimationPlayer.Transitioning)
            {
                if (AmmoInClip <= 0)
                {
                    Reload();
                }
                else
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                }
            }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            // Caches the current pose's transform of the bone named by _gunBoneName, looked up by
            // name on each call.
            _gunTransformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            // Crossfades into the fire clip over 0.1, and AllowAttack refuses shots during the
            // blend.
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.1f);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("rivet_gun_fire", playerEntity.CurGlobalCenter, 0);
            // Only the local player's gun builds a rivet, spends ammo and spawns it. For other
            // players only the sound and brace texture update run.
            if (playerEntity == SpaceGame._playerEntity)
            {
                Arrow bullet;
                switch (CurAmmoType)
                {
                    case InventoryItemType.RIVET_STEEL:
                        bullet = new MaterialRivetSteel();
                        break;
                    case InventoryItemType.RIVET_TIN:
                        bullet = new MaterialRivetTin();
                        break;
                    // Unknown ammo types leave the method before the brace update, so no
                    // projectile and no texture change follow.
                    default:
                        return;
                }

                float projectileSpeed = 20;

                Vector2 projectileSpeedVector = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(bulletRotation) - 90);

                // Speed is 20 times the rivet's own _velocityModifier along the aim shifted by -90
                // degrees; a modifier of 1.5 gives 30.
                bullet.Velocity = projectileSpeedVector * (projectileSpeed * bullet._velocityModifier);
                bullet._chargePercent = 1;
                bullet._shot = true;

                // Takes one rivet from the inventory, then clears the selected ammo to NULL once
                // GetCombinedAmmo finds none of that type.
                RemoveAmmo(CurAmmoType, 1);

                if (GetCombinedAmmo(CurPlayerEntity, CurAmmoType) == null)
                {
                    SetAmmo(InventoryItemType.NULL);
                }

                bullet.X = bulletSpawnLocation.X;
                bullet.Y = bulletSpawnLocation.Y;
                bullet.Owner = CurPlayerEntity;

                // The map is given the rivet only when CurPlayerEntity is the local player, which
                // is checked here as well as for the playerEntity argument above.
                if (CurPlayerEntity == SpaceGame._playerEntity)
                {
                    CurPlayerEntity.Map.ManagedAddItem(bullet);
                }
            }

            _holdAnimationPlayer.ClearBoneTextureOverrides();
            // The number of rivets used from the clip picks the brace texture. With ClipSize 10
            // and AmmoInClip 7 the index is 3, giving "rivet_brace_3". Indexes of 10 or more add
            // no override.
            int index = ClipSize - AmmoInClip;
            if (index < _rivetBraceTextures.Count)
            {
                string caseTexture = _rivetBraceTextures[index];
                _holdAnimationPlayer.AddBoneTextureOverride("rivet_brace", caseTexture);
            }
        }

        /// <summary>
        /// Refuses shots during the post-reload delay, any crossfade, or the fire and reload clips.
        /// An empty clip found at rest starts a reload and the shot is still refused.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_curDelayAfterReload > 0 || _holdAnimationPlayer.Transitioning || _holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }
            else
            {
                if (AmmoInClip <= 0)
                {
                    Reload();
                    return false;
                }

                return true;
            }
        }
    }
}
