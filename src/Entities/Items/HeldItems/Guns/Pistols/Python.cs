/*
 * Drives a revolver-style held pistol that takes .357 rounds and, on secondary attack, fans the
 * hammer. Update fires one round each time the hold animation is current, then starts the fan
 * animation. KeyframeTriggerEvent blends back to hold when fan completes, so the fanning fire rate
 * is set by the fan animation's length. Each fanned shot goes through Fire, which spawns the
 * projectile and muzzle flash, and is then sent to peers with SteamNetworkClient. In this class
 * _fanning goes false only when the clip runs empty, which also starts a reload.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.Pistols
{
    class Python : RiggedPistol
    {
        private static String _itemName = "Python";
        
        private static String _itemSpriteName = "gun_python";
        
        private static String _baseBoneName = "python_base";
        
        private static Vector2 _barrelOffset = new Vector2(26, 12);
        
        private static Vector2 _laserPointerOffset = new Vector2(23, 6);

        /// <summary>
        /// Set by SecondaryAttackStart when the clip has rounds. Update reads it to keep firing,
        /// and Fire reads it to raise the spawn point.
        /// </summary>
        private bool _fanning;

        private Vector2 _beamBegin = Vector2.Zero;
        private Vector2 _beamEnd = Vector2.Zero;

        public Python() : base(_itemName, _itemSpriteName)
        {
            Name = _itemName;
            NewInventoryItemType = InventoryItemType.PISTOL_PYTHON;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_357);
            SetAmmo(InventoryItemType.AMMO_357);

            StartHoldAnimation();

            // Hides the rig origin and the player's arm and hand bones while this gun is held.
            _hidesBackArm = true;
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);
            // Returning from fan to hold is what lets Update fire the next fanned shot.
            if ( e.TriggerString == "animationComplete" )
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fan")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.025f);
                }
            }
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Fanning runs only for the local player, whose shots are then broadcast at the end of
            // the step.
            if (playerEntity == SpaceGame._playerEntity)
            {
                if (_fanning)
                {
                    // we fan our hand as quickly as we can, hopefully we hit something
                    if (!_holdAnimationPlayer.Transitioning)
                    {
                        if ( AmmoInClip > 0 )
                        {
                            // A shot fires only while hold is current and not blending, so one fan
                            // animation plus its 0.025 s blend back to hold makes one shot.
                            if (_holdAnimationPlayer.CurrentAnimation == "hold")
                            {
                                float holdRotation = playerEntity.HoldRotation;

                                // When not flipped, the rotation is turned half a circle before
                                // use as the bullet direction; for example, Pi becomes 0.
                                if ( !playerEntity.IsFlipped )
                                {
                                    holdRotation -= MathHelper.Pi;
                                }

                                --AmmoInClip;
                                // Spread is swapped only for the duration of this Fire call and
                                // restored afterwards, so later shots use their own spread value.
                                double prevSpread = Spread;
                                Spread = GetSpread(MinSpread, MaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier, 1f);
                                Fire(playerEntity, map, Vector2.Zero, holdRotation);
                                Spread = prevSpread;

                                // Each fanned shot takes a quarter of KickVal off handling,
                                // floored at 0. With handling 0.6 and KickVal 1, it goes 0.35,
                                // then 0.1, then 0.
                                HandlingPercent -= 0.25f * KickVal;
                                if (HandlingPercent < 0)
                                {
                                    HandlingPercent = 0;
                                }

                                // The position sent to peers is the barrel point without the
                                // 8-unit raise that Fire applies while fanning.
                                Vector2 bulletSpawnOffset = GetGlobalBonePosition(playerEntity, _baseBoneName, _barrelOffset);

                                _holdAnimationPlayer.StartAnimation("fan", true);

                                SteamNetworkClient.SendPlayerGunFire(playerEntity, map, bulletSpawnOffset, holdRotation);
                            }
                        }
                        else
                        {
                            // With the clip empty, fanning stops and a reload begins in the same
                            // frame.
                            _fanning = false;
                            Reload();
                        }
                    }
                }
            }
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);

            // With an empty clip the base secondary attack still runs, but fanning is not armed.
            if (AmmoInClip > 0)
            {
                _fanning = true;
            }
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation(@"Animations/Pistols/python/python_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation(@"Animations/Pistols/python/python_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation(@"Animations/Pistols/python/python_reload"));
            AddAnimation("fan", ContentHandler.GetAnimation(@"Animations/Pistols/python/python_fan"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.025f);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // The passed spawn location is ignored and recomputed from the barrel bone, 8 units
            // higher in bone space while fanning.
            if (_fanning)
            {
                bulletSpawnLocation = GetGlobalBonePosition(playerEntity, _baseBoneName, _barrelOffset + new Vector2(0, -8));
            }
            else
            {
                bulletSpawnLocation = GetGlobalBonePosition(playerEntity, _baseBoneName, _barrelOffset);
            }

            AudioHandler.PlayPositionalSoundFX("gun_magnum_fire", playerEntity.CurGlobalCenter);
            // Adds a uniform offset in [-Spread, Spread). With Spread 0.1, the shot leaves
            // anywhere from 0.1 below to just under 0.1 above the given rotation.
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // The flash angle is the hold rotation turned by 90 or 270 degrees depending on
            // facing, converted through degrees and back.
            float muzzleFlashRot = (float)(GeomUtils.RadianToDegree(playerEntity.HoldRotation));
            if (playerEntity.IsFlipped)
            {
                muzzleFlashRot += 270;
            }
            else
            {
                muzzleFlashRot += 90;
            }

            muzzleFlashRot = (float)(GeomUtils.DegreeToRadian(muzzleFlashRot));

            // muzzle flash
            int numPoofs = MathUtils.random.Next(3, 5);

            // Random.Next(3, 5) excludes 5, so 3 or 4 flash particles are made. Each is tilted at
            // random within 17.5 degrees either side of the flash angle, and each adds a small
            // dynamic light at the muzzle.
            for (int i = 0; i < numPoofs; ++i)
            {
                float muzzleFlashSpreadDegree = 35;
                float muzzleFlashSpreadRad = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * muzzleFlashSpreadDegree) - muzzleFlashSpreadDegree / 2);

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, muzzleFlashRot + muzzleFlashSpreadRad, new Vector2(0.5f, 0.5f), 75);
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                particle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(particle);
            }
        }
    }
}
