/*
 * Runs a burst rifle held by a player. Update counts down the per-round timer and marks the next
 * round ready, and AllowAttack spends that readiness and one round of the burst; after the last
 * round it starts the base class's burst interval. Keyframe events close the loop: when the fire
 * animation ends for the local player the burst counter is refilled and an empty clip starts a
 * reload, and when the reload animation ends the clip is refilled and all counters reset. Update
 * also runs the melee swing started by SecondaryAttackUpdate, damaging the first mob or other
 * player at the gun's tip while the animation has collisions enabled.
 */
using Demina;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class BurstRifle : Gun
    {
        private static string _name = "Burst Rifle";
        private static string _gunItemTextureName = "assault_rifle";

        private static Rectangle spriteBounds = new Rectangle(0, 137, 55, 20);

        /// <summary>
        /// Transform of the gun base bone for the current frame, refreshed by
        /// CalculateHeldItemPositions from the hold animation player.
        /// </summary>
        protected Demina.BoneTransformation _gunTransformation;

        protected string _gunBoneName = "assault_rifle_base";

        /// <summary>
        /// When the reload animation ends, _curDelayAfterReload is set to this many milliseconds.
        /// Update counts it down every frame and lets it go negative, which AllowAttack treats the
        /// same as zero.
        /// </summary>
        private int _delayAfterReload = 200;
        private int _curDelayAfterReload = 0;

        /// <summary>
        /// Milliseconds until the next burst round is ready. It counts down only while rounds
        /// remain and none is ready, and each allowed shot resets it to FireDelay. The starting 100
        /// ms holds back the first shot after the gun is created.
        /// </summary>
        private float _curTimeToNextShot = 100;
        /// <summary>
        /// The melee animation's enableCollisions keyframe sets this. The first hit clears it, and
        /// so does the end of the melee animation. While it is true, Update tests the gun tip
        /// against mobs and players every frame.
        /// </summary>
        private bool _collisionsEnabled = false;

        /// <summary>
        /// Rounds left in the current burst, decremented by each allowed shot and refilled when the
        /// fire or reload animation ends. Example: 3, then 2, then 1, then 0 over three shots, each
        /// at least FireDelay ms after the one before; at 0 no shot passes until the refill.
        /// </summary>
        private int _curRoundsRemainingInBurst = 3;
        private int _maxRoundsRemainingInBurst = 3;
        /// <summary>
        /// Set once the per-round timer runs out. AllowAttack clears it when it lets a shot
        /// through, so each round needs a fresh countdown.
        /// </summary>
        private bool _burstShotReady = false;

        public BurstRifle() : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Rifles/AssaultRifle/assaultRifleDict");
            _gunTexture = _gunDictionary.Texture;
            ReloadSpeed = 0;
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_556);
            SetAmmo(InventoryItemType.AMMO_556);
            BulletSpawnOffset = new Vector2(65, 5);
            NewInventoryItemType = InventoryItemType.BURST_RIFLE;
            _hidesBackArm = true;
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/AssaultRifle/assault_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/AssaultRifle/assault_rifle_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/AssaultRifle/assault_rifle_reload"));
            AddAnimation("melee", ContentHandler.GetAnimation("Weapons/Guns/Rifles/AssaultRifle/assault_rifle_melee"));
            _holdAnimationPlayer.StartAnimation("hold", false);
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                // Only the local player's gun decides on a reload. Reload leaves the animation
                // alone when no reserve ammo remains, so the explicit move to hold keeps the gun
                // from staying on the finished fire animation.
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                    {
                        if (AmmoInClip <= 0)
                        {
                            Reload();
                            if (GetAmmoRemaining(CurAmmoType) <= 0)
                            {
                                _holdAnimationPlayer.TransitionToAnimation("hold");
                            }
                        }
                        else
                        {
                            _holdAnimationPlayer.TransitionToAnimation("hold");
                        }
                        // The burst is re-armed only when the fire animation ends. A held trigger
                        // therefore cannot start a new burst while that animation is still
                        // playing.
                        _curRoundsRemainingInBurst = _maxRoundsRemainingInBurst;
                    }
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold");
                    }
                    
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold");
                    // The post-reload delay makes the non-burst path in AllowAttack return early
                    // for 200 ms after the magazine is refilled; that path never allows a shot.
                    _curDelayAfterReload = _delayAfterReload;
                    // Clearing the burst interval lets a full burst start as soon as the reload is
                    // done, limited only by the per-round timer.
                    _curBurstIntervalDelayMS = 0;
                    _curRoundsRemainingInBurst = _maxRoundsRemainingInBurst;
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "melee")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold");
                    // Clearing the flag here ends a swing that hit nothing, so the next Update
                    // stops testing for hits.
                    _collisionsEnabled = false;
                }
            }
            else if (e.TriggerString == "enableCollisions")
            {
                _collisionsEnabled = true;
            }
            else if (e.TriggerString == "attackStart")
            {
                AttackPosture = true;
            }
            else if (e.TriggerString == "sfxTrigger")
            {
                AudioHandler.PlaySoundFX("gun_reload_generic");
            }
        }

        /// <summary>
        /// The base reload runs first, then the animation is chosen. For the local player the
        /// reload animation plays only when reserve ammo of the current type remains, so an empty
        /// reserve leaves the current animation running. Other players' guns always play it without
        /// any reserve check.
        /// </summary>
        public override void Reload()
        {
            base.Reload();
            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    _holdAnimationPlayer.TransitionToAnimation("reload");
                }
            }
            else
            {
                _holdAnimationPlayer.TransitionToAnimation("reload");
            }
        }

        /// <summary>
        /// Melee is handled only for the local player. The swing starts when no transition is in
        /// progress and none of fire, reload or melee is playing, and the MELEE action is also sent
        /// through the network client. Damage is applied later in Update, once the animation
        /// enables collisions.
        /// </summary>
        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            if (!_holdAnimationPlayer.Transitioning && _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.CurrentAnimation != "melee")
            {
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.MELEE);
                _holdAnimationPlayer.TransitionToAnimation("melee", 0.25f);
            }
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            // The per-round timer runs only between shots of an unfinished burst. After the last
            // round it stays at FireDelay until the burst counter is refilled, and the countdown
            // then resumes from there.
            if (_curRoundsRemainingInBurst > 0 && !_burstShotReady)
            {
                _curTimeToNextShot -= gameTime.ElapsedGameTime.Milliseconds;
                if (_curTimeToNextShot <= 0)
                {
                    _burstShotReady = true;
                }
            }
            // The checks on the current and pending animation stop Reload from being called again
            // every frame while a reload is already under way.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
            {
                Reload();
            }
            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;
            if (_collisionsEnabled && playerEntity.CurChunk != null)
            {
                // The hit point is offset by (56, 4) from the gun base bone, so it follows the
                // swing from frame to frame.
                var meleePos = GetGlobalBonePosition(playerEntity, _gunBoneName, new Vector2(56, 4));
                // Mobs in the player's chunk are tested first. The first hit deals 5 physical
                // damage and clears _collisionsEnabled, so one swing damages at most one target.
                foreach (var e in playerEntity.CurChunk.NearbyMobs)
                {
                    if (e.IsAtPointSemiOptimized(meleePos))
                    {
                        e.DamagedByDirectDamage(playerEntity, 5, meleePos, DamageType.PHYSICAL);
                        _collisionsEnabled = false;
                        break;
                    }
                }

                // Players are tested only if no mob was hit this frame, and the wielder is
                // skipped.
                if (_collisionsEnabled)
                {
                    foreach (var p in playerEntity._map.Players)
                    {
                        if (p != playerEntity && p.IsAtPointSemiOptimized(meleePos))
                        {
                            p.DamagedByDirectDamage(playerEntity, 5, meleePos, DamageType.PHYSICAL);
                            _collisionsEnabled = false;
                            break;
                        }
                    }
                }
            }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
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
            _holdAnimationPlayer.StartAnimation("fire");
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("assault_rifle_fire", playerEntity.CurGlobalCenter);
            // This adds a uniform random offset in [-Spread, Spread) to the aim. Example: with
            // Spread 0.1 the offset lies between -0.1 and just under 0.1.
            bulletRotation += (float)((MathUtils.random.NextDouble() * (Spread * 2)) - Spread);
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);
            // The flash direction is HoldRotation in degrees, turned by 270 when flipped and by 90
            // otherwise, then converted back to radians. Example: HoldRotation 0 unflipped gives
            // 90 degrees.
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
            // Random.Next excludes its upper bound, so 3 or 4 particles spawn, each turned by a
            // random angle of up to 17.5 degrees either side of trueRotation.
            int numFlashParticles = MathUtils.random.Next(3, 5);
            for (int i = 0; i < numFlashParticles; i++)
            {
                float angleSpan = 35;
                float randomAngle = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * angleSpan) - (angleSpan / 2));
                MuzzleFlashParticle p = new MuzzleFlashParticle(bulletSpawnLocation, trueRotation + randomAngle, new Vector2(0.5f, 0.5f), 75);
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                p.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(p);
            }
        }

        /// <summary>
        /// The checks run in order and the first match decides. The burst interval blocks
        /// everything. A ready round with ammo in the clip is spent next, before the post-reload
        /// delay and the transition checks, so rounds within a burst still pass while an animation
        /// is transitioning. Every other path returns false, and only the empty-clip path has a
        /// side effect, starting a reload.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_curBurstIntervalDelayMS > 0)
            {
                return false;
            }
            else if (_curRoundsRemainingInBurst > 0 && _burstShotReady && AmmoInClip > 0)
            {
                _burstShotReady = false;
                _curTimeToNextShot = FireDelay;
                _curRoundsRemainingInBurst--;

                if (_curRoundsRemainingInBurst <= 0)
                {
                    // The last round of the burst starts the base class's burst interval, which
                    // blocks shots while _curBurstIntervalDelayMS is above zero.
                    _curBurstIntervalDelayMS = BurstIntervalDelay;
                }

                return true;
            }
            else if (_curDelayAfterReload > 0 || _holdAnimationPlayer.Transitioning || _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }
            else if (AmmoInClip <= 0)
            {
                Reload();
                return false;
            }

            return false;
        }

        /// <summary>
        /// For the MELEE action the melee animation is started here. Every action, MELEE included,
        /// is then passed to the base class.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            if (weaponAction == WeaponAction.MELEE)
            {
                _holdAnimationPlayer.TransitionToAnimation("melee", 0.25f);
            }
            base.PerformWeaponAction(playerEntity, weaponAction, transitionTime);
        }
    }
}
