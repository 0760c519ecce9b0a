/*
 * Defines a two-barrel shotgun whose secondary attack fires both shells at once, with double
 * pellets and the alternate spread, and shoves the player back unless crouched. Named animations
 * on _holdAnimationPlayer drive firing, reloading and the hold pose. Update starts a single-shell
 * reload while reload is held. KeyframeTriggerEvent reacts when altFire or a reload animation
 * completes, by reloading, returning to hold or finishing the reload. SecondaryAttackUpdate places
 * the muzzle from the player's front upper arm bone, fires through the shared Fire path and
 * reports the shot over the network.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Utils;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Audio;
using Demina;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class BreakBarrelShotgun : Shotgun
    {
        private static string _name = "Break Barrel Shotgun";
        private static string _gunItemTextureName = "shotgun_breakbarrel";

        private static string _gunAnimationTextureName = "breakbarrel_shotgun_base";
        private static string _gunBoneName = "breakbarrel_shotgun_base";

        /// <summary>
        /// Set to 1 when a primary attack starts and to 2 when the double-barrel attack fires,
        /// recording how many shells the latest kind of shot uses.
        /// </summary>
        protected int _shotCost = 1;

        public BreakBarrelShotgun()
            : base(_name, _gunItemTextureName, _gunAnimationTextureName, _gunBoneName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/BreakBarrelShotgun/breakBarrelShotgunDict");
            _gunTexture = _gunDictionary.Texture;
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunAnimationTextureName];

            _hidesBackArm = true;
            _inFrontOfPlayer = false;
            // Update reassigns this to (95, 3) every frame, so this value holds only until the
            // first Update.
            BulletSpawnOffset = new Vector2(55, -5); // Offset for spawning bullets
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_SHOTGUNSHELL);
            SetAmmo(InventoryItemType.AMMO_SHOTGUNSHELL);
            NewInventoryItemType = InventoryItemType.BREAK_BARREL_SHOTGUN;

            StartHoldAnimation();

            // The origin, arm and hand bones are hidden in the gun's own animation.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        /// <summary>
        /// Handles animation ends and then passes every trigger on to the base class. After
        /// altFire, an empty clip goes straight into Reload; otherwise the gun returns to hold.
        /// After either reload animation, ReloadEnd runs and _curDelayAfterReload is refilled from
        /// _delayAfterReload, restarting the post-reload delay.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "altFire")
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
                else if (_holdAnimationPlayer.CurrentAnimation == "reload" || _holdAnimationPlayer.CurrentAnimation == "reloadSingle")
                {
                    ReloadEnd();

                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    _curDelayAfterReload = _delayAfterReload;
                }
            }

            base.KeyframeTriggerEvent(sender, e);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            BulletSpawnOffset = new Vector2(95, 3); // Offset for spawning bullets

            // Starts a one-shell reload only when reload is held, the clip holds fewer than two
            // shells and the reserve has shells beyond those already loaded. No reload or fire
            // animation may be playing or being transitioned to, so a pending request is not
            // restarted. Example: 1 in the clip and GetAmmoRemaining of 1 gives 1 - 1 = 0, so
            // nothing happens.
            if (playerEntity.HoldingReload && AmmoInClip < 2 && GetAmmoRemaining(CurAmmoType) - AmmoInClip > 0
                && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload"
                && _holdAnimationPlayer.CurrentAnimation != "reloadSingle" && _holdAnimationPlayer.TransitionAnimation != "reloadSingle"
                && _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.TransitionAnimation != "fire"
                && _holdAnimationPlayer.CurrentAnimation != "altFire" && _holdAnimationPlayer.TransitionAnimation != "altFire")
            {
                _holdAnimationPlayer.TransitionToAnimation("reloadSingle", 0.1f);
            }
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            // A normal shot resets the cost to one shell after the base start has run.
            _shotCost = 1;
        }

        /// <summary>
        /// Double-barrel attack, run only for the local player. It waits for _fireDelay and resets
        /// the timer when AllowAttack refuses. It needs both barrels loaded. On success it removes
        /// two shells, fires once with twice the pellets, then knocks the player back and lowers
        /// handling.
        /// </summary>
        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity)
                return;

            if (_curFireTime < _fireDelay)
                return;

            if (!AllowAttack(playerEntity))
            {
                _curFireTime = 0f;
                return;
            }

            if (AmmoInClip < 2)
                return;


            Map map = playerEntity.GetMap();

            _curFireTime = 0f;

            _holdAnimationPlayer.TransitionToAnimation("altFire", 0.01f);
            _shotCost = 2;

            // The muzzle is placed relative to the front upper arm bone. The bone's X is
            // subtracted or added depending on IsFlipped because the animation is mirrored.
            int bone1Index = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
            Vector2 handPos = playerEntity._animationPlayer.BoneTransformations[bone1Index].Position;
            float y = playerEntity.Y + playerEntity._animationOffsetY + handPos.Y;

            float rotation = playerEntity.HoldRotation;

            float x;
            if (!playerEntity.IsFlipped)
                x = playerEntity.X + playerEntity._animationOffsetX - handPos.X;
            else
                x = playerEntity.X + playerEntity._animationOffsetX + handPos.X;

            // The scale mirrors X when flipped and always flips Y before rotating by the hold
            // angle. Example: unflipped at rotation 0, the offset (95, 3) becomes (95, -3), which
            // is then added to (x, y).
            Matrix m_rotation = Matrix.CreateScale(1f * (playerEntity.IsFlipped ? -1 : 1), -1, 1) * Matrix.CreateRotationZ(rotation);
            Matrix m_translate = Matrix.CreateTranslation(x, y, 0f);

            Vector2 workingVector2 = Vector2.Transform(BulletSpawnOffset, m_rotation);
            // The unflipped aim is turned by half a turn so the bullet direction matches the
            // mirrored spawn transform.
            if (!playerEntity.IsFlipped)
                rotation -= (float)Math.PI;

            workingVector2.X += x;
            workingVector2.Y += y;

            AmmoInClip -= 2;
            // Spread and NumPellets change only for this one Fire call and are restored right
            // after, so primary shots keep their own values.
            double heldOriginalSpread = Spread;
            int heldNumPellets = NumPellets;
            Spread = HeldItem.GetSpread(AltMinSpread, AltMaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier);
            NumPellets *= 2;

            if (AltRecoilOnFire == true)
            {
                RecoilPosture = true;
            }
            Fire(playerEntity, map, workingVector2, rotation);
            ConsumeAmmo(2);
            SignsOfLife.Network.SteamNetworkClient.SendPlayerGunFire(playerEntity, map, workingVector2, rotation);
            Spread = heldOriginalSpread;
            NumPellets = heldNumPellets;

            // The knockback direction is the hold angle plus 90 degrees, or 270 when flipped,
            // converted back to radians. Example: unflipped at hold rotation 0 gives 90 degrees,
            // and five times that vector is subtracted from the player's velocity.
            float dRot = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
                dRot += 270;
            else
                dRot += 90;

            dRot = (float)GeomUtils.DegreeToRadian(dRot);

            if (_curPlayerEntity.isCrouched == false)
            {
                Vector2 throwTo = GeomUtils.angleRadToVector(dRot);

                _curPlayerEntity.Velocity -= throwTo * 5;
            }

            CameraHandler.ShakeScreen(3, 1000);
            // Each double shot lowers HandlingPercent by a quarter of AltKickVal, clamped at zero;
            // with AltKickVal 2 it drops by 0.5.
            HandlingPercent -= .25f * AltKickVal;
            if (HandlingPercent < 0)
                HandlingPercent = 0;
        }

        /// <summary>
        /// On pressing the secondary attack, the local player hears a dry click if fewer than two
        /// shells are loaded, the same case in which SecondaryAttackUpdate refuses to fire.
        /// </summary>
        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);

            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (AmmoInClip < 2)
                {
                    AudioHandler.PlayPositionalSoundFX("gun_dry_fire", playerEntity.CurGlobalCenter);
                }
            }
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/BreakBarrelShotgun/breakbarrel_shotgun_fire"));
            AddAnimation("altFire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/BreakBarrelShotgun/breakbarrel_shotgun_altFire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/BreakBarrelShotgun/breakbarrel_shotgun_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/BreakBarrelShotgun/breakbarrel_shotgun_reload"));
            AddAnimation("reloadSingle", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/BreakBarrelShotgun/breakbarrel_shotgun_reloadSingle"));
        }

        /// <summary>
        /// Stores the gun bone's current transform from the hold animation in _gunTranformation.
        /// </summary>
        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int bone1Index = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[bone1Index];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        /// <summary>
        /// Spawns a small burst of orange flash particles around the aim angle, each also adding a
        /// dynamic light at the muzzle, then plays the firing sound. Each offset is NextDouble
        /// times 55 minus 27.5 degrees, so a draw of 0.5 keeps a particle on the aim line.
        /// </summary>
        protected override void MuzzleFlash(Map map, Vector2 bulletSpawnLocation,  float firedPointAngle)
        {
            int particleCount = MathUtils.random.Next(3, 5);
            for (int i = 0; i < particleCount; i++)
            {
                float angleSpread = 55;
                float randomSpread = (float)(GeomUtils.DegreeToRadian((float)((MathUtils.random.NextDouble() * angleSpread) - (angleSpread / 2))));

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, firedPointAngle + randomSpread, new Vector2(1, 1), 75);

                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                particle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(particle);
            }

            AudioHandler.PlayPositionalSoundFX("breakbarrel_shotgun_fire-jdoe", bulletSpawnLocation);
        }

        /// <summary>
        /// Blocks attacks while the fire or full reload animation plays; every other state falls
        /// through to the base checks.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;

            return base.AllowAttack(playerEntity);
        }
    }
}
