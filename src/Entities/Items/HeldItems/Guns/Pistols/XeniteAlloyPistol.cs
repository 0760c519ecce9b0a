/*
 * Drives a pistol that fires Round_XAP projectiles and whose secondary attack drains xenostone
 * fuel stalks to refill its clip. While the secondary attack is held, SecondaryAttackUpdate widens
 * a purple cone that DrawEffect paints from the faring bone. It also picks the first usable stalk
 * inside the cone and times how long that same stalk stays targeted. After more than a second on
 * one stalk, the stalk is marked depleted and an energy point is released. Update moves that point
 * toward the gun, and its arrival sets the clip to 100. Start and Stop reset the cone and
 * targeting state, but not energy already in flight.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.Pistols
{
    class XeniteAlloyPistol : RiggedPistol
    {
        private static String _itemName = "Xenite Alloy Pistol";
        
        private static String _itemSpriteName = "gun_xenite_alloy";
        
        private static String _baseBoneName = "xap_base";
        
        private static Vector2 _barrelOffset = new Vector2(26, 12);
        
        private static Vector2 _laserPointerOffset = new Vector2(23, 6);

        private static String _effectTexturePath = @"SpriteSheets/EffectsSpriteSheet";
        
        private static String _effectTextureMapPath = @"SpriteSheets/EffectsSpriteSheetMap";

        /// <summary>
        /// Static, so each construction reassigns it for every instance. It is the cone sprite's
        /// source rectangle, and its width sets the draw origin.
        /// </summary>
        private static Rectangle _triangleFadeBounds;

        private Texture2D _effectsTexture;

        private Vector2 _beamBegin = Vector2.Zero;
        private Vector2 _beamEnd = Vector2.Zero;

        /// <summary>
        /// Time the secondary attack has been held; it widens the cone up to _maxOpenTimeMS.
        /// </summary>
        private double _openingTimeMS;
        
        private double _maxOpenTimeMS = 500;

        /// <summary>
        /// Time the same stalk has stayed targeted; once above _maxSuckTimeMS the stalk is drained.
        /// While it is above 0, Update shows the reload particles.
        /// </summary>
        private double _suckTimeMS;

        private double _maxSuckTimeMS = 1000;

        /// <summary>
        /// Stalk chosen this frame, compared with last frame's choice to decide whether the suck
        /// timer keeps counting.
        /// </summary>
        private SP_XenostoneFuelStalk _suckingPrefab;

        /// <summary>
        /// First the bulb position of the drained stalk, then the moving point that flies to the
        /// gun.
        /// </summary>
        private Vector2 _energyPosition = Vector2.Zero;

        private bool _suckingEnergy = false;

        /// <summary>
        /// Reserved once in the constructor and passed each frame to the persistent reload effect.
        /// </summary>
        private int _pIDReload;

        private List<StaticPrefabType> _fuelStalkPrefabTypes = new List<StaticPrefabType>()
        {
                StaticPrefabType.XENOID_CARRIER_FUEL_STALK_0,
                StaticPrefabType.XENOID_CARRIER_FUEL_STALK_1,
                StaticPrefabType.XENOID_CARRIER_FUEL_STALK_2,
                StaticPrefabType.XENOID_CARRIER_FUEL_STALK_3,
                StaticPrefabType.XENOID_CARRIER_FUEL_STALK_4
        };

        private bool _laserOn;

        public XeniteAlloyPistol() : base(_itemName, _itemSpriteName)
        {
            Name = _itemName;
            NewInventoryItemType = InventoryItemType.PISTOL_XAP;
            
            BulletSpawnOffset = new Vector2(65, 4);

            StartHoldAnimation();

            _hidesBackArm = true;
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");

            _effectsTexture = ContentHandler.GetTexture(_effectTexturePath);
            _triangleFadeBounds = ContentHandler.GetCompiledRectangle(_effectTextureMapPath, "whiteTriangleFade");
            
            _pIDReload = ParticleHandler.GetNextParticleID();
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            if ( _suckingEnergy && _curPlayerEntity != null )
            {
                Vector2 barrelPos = GetGlobalBonePosition(_curPlayerEntity, _baseBoneName, Vector2.Zero);

                // fly towards player holding gun
                Vector2 dir = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(_energyPosition, barrelPos));

                // Step length is 250 units per second scaled by frame time, about 4.2 units at
                // 16.7 ms. When the gap is at most one step, the energy counts as arrived instead
                // of overshooting.
                float projectedMovement = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 250;
                if ( GeomUtils.distance(_energyPosition, barrelPos) <= projectedMovement )
                {
                    _suckingEnergy = false;

                    // Clearing the suck timer here, along with _suckingEnergy, also stops the
                    // reload particles below.
                    AmmoInClip = 100;
                    _suckTimeMS = 0;
                }
                else
                {
                    _energyPosition += dir * projectedMovement;
                }
            }

            // Particles show while a stalk is being timed and while released energy is in flight.
            if ( _suckingEnergy || _suckTimeMS > 0 )
            {
                ParticleHandler.TriggerManagedPersistent(_pIDReload, "ParticleEffects/fuel_stalk_reload", _energyPosition, ParticleDepth.OVER_LIGHTING);
            }
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
            
            _openingTimeMS = 0;
            _suckTimeMS = 0;
            _suckingPrefab = null;

            AudioHandler.PlayPositionalSoundFX("laser_toggle_on", playerEntity.CurGlobalCenter);
            
            _laserOn = true;
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);

            if ( _holdAnimationPlayer.CurrentAnimation != "reload" && !_holdAnimationPlayer.Transitioning )
            {
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.5f);
            }

            // Detection angle is hold rotation minus a quarter turn, and minus a further half turn
            // when not flipped. It sits half a turn from the angle DrawEffect uses for the cone
            // sprite.
            float playAngle = _curPlayerEntity.HoldRotation - MathHelper.PiOver2;
            
            if (!_curPlayerEntity.IsFlipped)
            {
                playAngle -= MathHelper.Pi;
            }

            Vector2 barrelPos = GetGlobalBonePosition(playerEntity, "xap_faring", Vector2.Zero);

            DrawEffectThisFrame = true;

            _openingTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;

            // A 45-degree cone, so a stalk counts only within 22.5 degrees either side of
            // playAngle.
            float viewAngle = MathHelper.PiOver4;
            
            // Last frame's target is kept before clearing, so the timer can tell whether aim
            // stayed on the same stalk.
            StaticPrefab lastSuckingPrefab = _suckingPrefab;
            _suckingPrefab = null;

            Vector2 energyPosition = Vector2.Zero;

            if ( playerEntity.CurChunk != null )
            {
                foreach (StaticPrefab prefab in playerEntity.CurChunk.NearbyStaticPrefabs)
                {
                    // Draining sets the state to depleted, which drops that stalk from later
                    // scans.
                    if ( prefab.StaticPrefabType == StaticPrefabType.XENOSTONE_FUEL_STALK_0 && prefab.State != "depleted" && prefab.State != "destroyed" )
                    {
                        var stalkPrefab = prefab as SP_XenostoneFuelStalk;

                        // This is overwritten for every candidate. Because the loop breaks on the
                        // first accepted stalk, it holds that stalk's bulb whenever _suckingPrefab
                        // is set.
                        energyPosition = stalkPrefab.GetSpriterGlobalBonePosition("xenostone_fuel_stalk_bulb_var0");

                        float prefabAngleRad = GeomUtils.getAimAngleRad(barrelPos, energyPosition);

                        // Accepted only if the bulb is inside the cone, within 240 units of the
                        // faring and in line of sight; the first match in the chunk's list wins.
                        if ( Math.Abs(GeomUtils.diffAngleRadSlow(playAngle, prefabAngleRad)) < viewAngle / 2 
                            && GeomUtils.isWithin(barrelPos, energyPosition, 240)
                            && playerEntity._map.IsLineOfSight(barrelPos, energyPosition) )
                        {
                            _energyPosition = energyPosition;
                            _suckingPrefab = stalkPrefab;
                            break;
                        }
                    }
                }
            }

            if ( playerEntity == SpaceGame._playerEntity )
            {
                if ( _suckingPrefab != null )
                {
                    // A new or changed target restarts the timer at 0, and counting begins the
                    // next frame. Roughly a second of steady aim on one stalk is therefore needed.
                    if ( lastSuckingPrefab == null || lastSuckingPrefab != _suckingPrefab )
                    {
                        _suckTimeMS = 0;
                    }
                    else
                    {
                        _suckTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;
                        
                        // Once drained, the stalk fails the state filter next frame, so the timer
                        // stops rising. It stays above 0 until the energy arrives or the attack
                        // restarts or stops.
                        if ( _suckTimeMS > _maxSuckTimeMS )
                        {
                            _suckingPrefab.SetState("depleted", true);
                            _suckingEnergy = true;
                            _energyPosition = energyPosition;
                        }
                    }
                }
            }
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);

            // Leaves _suckingEnergy alone, so energy already released still reaches the gun in
            // Update.
            _holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
            _openingTimeMS = 0;
            _suckingPrefab = null;
            _suckTimeMS = 0;
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation(@"Weapons/Guns/Pistol/xap/xap_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation(@"Weapons/Guns/Pistol/xap/xap_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation(@"Weapons/Guns/Pistol/xap/xap_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);

            // Set true in SecondaryAttackUpdate while the secondary attack is held.
            if ( DrawEffectThisFrame )
            {
                float playAngle = _curPlayerEntity.HoldRotation;

                if ( !_curPlayerEntity.IsFlipped )
                {
                    playAngle -= MathHelper.Pi;

                    playAngle += MathHelper.PiOver2;
                }
                else
                {
                    playAngle += MathHelper.PiOver2;
                }

                Vector2 drawPoint = GetGlobalBonePosition(playerEntity, "xap_faring", new Vector2(0, 0));

                // The width fraction grows linearly with hold time, capped at 1, and xScale
                // reduces to that fraction. For example, 250 ms draws the cone half as wide at
                // full length.
                double expandPercent = _openingTimeMS / _maxOpenTimeMS;

                if ( expandPercent > 1 )
                {
                    expandPercent = 1;
                }

                float xScale = (float)(expandPercent * _triangleFadeBounds.Height) / _triangleFadeBounds.Height;

                // Additive purple at 80%, rotated about the top centre of the source rectangle so
                // the cone spreads from the faring bone.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                spriteBatch.Draw(_effectsTexture, drawPoint, _triangleFadeBounds, Color.Purple * 0.8f, playAngle, new Vector2(_triangleFadeBounds.Width / 2, 0), new Vector2(xScale, 1), SpriteEffects.None, 0f);
                spriteBatch.End();
            }
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // The passed spawn location is ignored and replaced by the barrel point on the base
            // bone.
            bulletSpawnLocation = GetGlobalBonePosition(playerEntity, _baseBoneName, _barrelOffset);

            AudioHandler.PlayPositionalSoundFX("gun_magnum_fire", playerEntity.CurGlobalCenter);
            // Adds a uniform random offset in [-Spread, Spread) to the aim.
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);
            EntityHandler.AddTopProjectile(map, new Round_XAP(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, playerEntity, GunDamageModifier));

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

            // Random.Next(3, 5) yields 3 or 4 flash particles, each within 17.5 degrees either
            // side of the flash angle.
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
