/*
 * Implements a rifle held item whose behaviour follows the named animations on the hold animation
 * player: hold, fire, reload and melee. Keyframe triggers from that player move it between these
 * states, finish reloads, arm and disarm melee hits, and play a reload sound. The secondary attack
 * fires one projectile with a freshly computed spread, takes two rounds from the clip and reports
 * the shot over the network. Each Update checks the reload key and counts down a post-reload
 * lockout. While melee hits are armed, Update also tests a point on the gun bone against nearby
 * mobs and other players.
 */
using System;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.HeldItems.Guns {
    class AssaultRifle : Gun {
        private static string _name = "Assault Rifle";
        private static string _gunItemTextureName = "rifle_pulserifle";

        protected string _gunBoneName = "pulserifle";
        protected string _gunTextureName = "pulserifle";

        protected BoneTransformation _gunTransformation;
        protected TextureBounds _gunTextureBounds;

        /// <summary>
        /// Lockout in milliseconds that is copied into _curDelayAfterReload when the reload
        /// animation finishes.
        /// </summary>
        private int _delayAfterReload = 200;
        /// <summary>
        /// Reduced by the elapsed milliseconds on each Update and allowed to go negative; any value
        /// above zero makes AllowAttack refuse.
        /// </summary>
        private int _curDelayAfterReload;

        /// <summary>
        /// Set by the enableCollisions keyframe. It is cleared on the first hit or when the melee
        /// animation completes, so each armed window damages at most one target.
        /// </summary>
        private bool _collisionsEnabled;
        private bool _firedAlt;

        private static Rectangle spriteBounds = new Rectangle(0, 137, 55, 20);

        public AssaultRifle() : base(_name, _gunItemTextureName) {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Rifles/PulseRifle/pulseRifleDict");
            _gunTexture = _gunDictionary.Texture;
            FireDelay = 100f;
            ReloadSpeed = 0;
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunTextureName];
          

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_556);
            SetAmmo(InventoryItemType.AMMO_556);
            // Muzzle point in gun-local coordinates. SecondaryAttackUpdate rotates it by the hold
            // rotation and adds the front upper arm position to it.
            BulletSpawnOffset = new Vector2(55, 2);

            NewInventoryItemType = InventoryItemType.ASSAULT_RIFLE;

            _hidesBackArm = true;

            // These four keys are the state names that the rest of the class compares
            // CurrentAnimation against.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_reload"));
            AddAnimation("melee", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_butt"));
            //this will set the gun to hold.
            _holdAnimationPlayer.StartAnimation("hold", false);

            //we hide certain bones that are actually a part of the gun animation. We do this because we want the gun to be layered between hands.
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        /// <summary>
        /// Only animationComplete chooses the next state, and it does so from whichever animation
        /// just ended; the other trigger strings only set flags or play a sound.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            if (e.TriggerString == "animationComplete") {
                if (_holdAnimationPlayer.CurrentAnimation == "fire") {
                    // Only the local player's copy reloads automatically when the clip is empty
                    // after firing; remote copies always blend back to hold.
                    if (_curPlayerEntity == SpaceGame._playerEntity)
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
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    }
                }

                else if (_holdAnimationPlayer.CurrentAnimation == "reload") {
                    ReloadEnd();
                    //Holding
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    // Starts the lockout that AllowAttack checks. With 16 ms frames, 200 takes 13
                    // Update calls to reach zero or below.
                    _curDelayAfterReload = _delayAfterReload;
                }

                else if (_holdAnimationPlayer.CurrentAnimation == "melee") {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    // Disarms melee hits when the swing ends, even if nothing was struck.
                    _collisionsEnabled = false;

                }
            }
            else {


                if (e.TriggerString == "enableCollisions") {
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
        }

        /// <summary>
        /// The base class runs first. The local player then plays the reload animation only when
        /// inventory holds rounds of the current ammo type, while other players' copies always play
        /// it.
        /// </summary>
        public override void Reload() {
            base.Reload();

            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
                }
            }
            else
            {
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);

            }

        }

        /// <summary>
        /// Alternate fire runs for the local player only, and only once _curFireTime has reached
        /// _altFireDelay.
        /// </summary>
        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity) {
            if (playerEntity != SpaceGame._playerEntity)
                return;
            if (_curFireTime < _altFireDelay)
                return;
            // A refused attack also resets the fire timer, so the alt-fire wait starts over.
            if (!AllowAttack(playerEntity)) {
                _curFireTime = 0f;
                return;
            }
            // Two rounds are needed to pass this check, since two are taken from the clip
            // below.
            if (AmmoInClip < 2)
                return;

            Map map = playerEntity.GetMap();

            _curFireTime = 0f;

            // The spawn point is BulletSpawnOffset scaled (X mirrored when flipped, Y negated),
            // rotated by HoldRotation, then moved by the front upper-arm bone position.
            Vector2 bodyOrigin = _curPlayerEntity.GetGlobalBonePosition("man_upperarm_front");
            float rotation = playerEntity.HoldRotation;
            Matrix rotationMatrix = Matrix.CreateScale(1 * (playerEntity.IsFlipped ? -1 : 1), -1f, 1f)
                                    *
                                    Matrix.CreateRotationZ(rotation);
            Matrix translationMatrix = Matrix.CreateTranslation(bodyOrigin.X, bodyOrigin.Y, 0);
            Vector2 bulletSpawnLocation = Vector2.Transform(BulletSpawnOffset, rotationMatrix);
            // When not flipped, the rotation passed on is turned by pi; for example, a
            // HoldRotation of 0.2 becomes about -2.94 radians.
            if (!playerEntity.IsFlipped) {
                rotation -= (float) Math.PI;
            }
            bulletSpawnLocation.X += bodyOrigin.X;
            bulletSpawnLocation.Y += bodyOrigin.Y;

            AmmoInClip -= 1;
            AmmoInClip -= 1;

            // Spread is swapped for a GetSpread value for this one shot and restored after
            // sending, so primary fire keeps its own spread.
            double tempSpread = Spread;
            Spread = GetSpread(MinSpread, MaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier, 1);

            if (RecoilOnFire)
                RecoilPosture = true;
            PlayFireSoundFX(playerEntity);

            _firedAlt = true;

            Fire(playerEntity, map, bulletSpawnLocation, rotation, 0);
            ConsumeAmmo(2);

            // Sends the spawn location and rotation of this shot to other clients.
            SteamNetworkClient.SendPlayerGunFire(playerEntity, map, bulletSpawnLocation, rotation);


            Spread = tempSpread;

            // Each alt shot lowers handling by a quarter of KickVal, clamped at zero. For example,
            // a KickVal of 0.4 takes a handling of 1.0 down to 0.9.
            HandlingPercent -= (0.25f * KickVal);

            if (HandlingPercent < 0)
                HandlingPercent = 0f;

        }


        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity) {
            base.Update(gameTime, map, playerEntity);

           

            // Holding reload with a partial clip starts a reload unless reload is already current
            // or blending in, which keeps it from restarting every frame.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize && _holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation !=
                "reload") {
                Reload();
            }
            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;

            //the temp position for melee, used for collision
            Vector2 gunTipPosition = GetGlobalBonePosition(playerEntity, _gunBoneName,new Vector2(-25,5));

            // Mobs in the current chunk are tested first, and players on the map only when no mob
            // was hit. A null chunk skips both tests.
            if (_collisionsEnabled) {
                if (playerEntity.CurChunk != null) {
                    foreach (LivingEntity livingEntity in playerEntity.CurChunk.NearbyMobs) {
                        if (livingEntity.IsAtPointSemiOptimized(gunTipPosition)) {
                            // Each melee hit deals a fixed 5 points of physical damage.
                            livingEntity.DamagedByDirectDamage(playerEntity, 5, gunTipPosition, DamageType.PHYSICAL);
                            _collisionsEnabled = false;
                            break;
                        }
                    }
                    if (_collisionsEnabled) {
                        foreach (PlayerEntity player in playerEntity._map.Players) {
                            if (player == playerEntity)
                                continue;
                            if (player.IsAtPointSemiOptimized(gunTipPosition)) {
                                player.DamagedByDirectDamage(playerEntity, 5, gunTipPosition, DamageType.PHYSICAL);
                                _collisionsEnabled = false;
                                // This return ends Update, and nothing follows the loops.
                                return;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Caches the gun bone's current transformation, found by bone name, from the animation
        /// player.
        /// </summary>
        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer) {
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTransformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch) {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void StartHoldAnimation() {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        /// <summary>
        /// Each shot starts the fire animation directly rather than blending into it.
        /// </summary>
        public override void PlayFireAnimation(PlayerEntity playerEntity) {


            _holdAnimationPlayer.StartAnimation("fire", true);
        }

        /// <summary>
        /// Plays the shot sound, randomises the rotation, spawns one projectile, then emits 3 or 4
        /// orange muzzle-flash particles, since Next(3, 5) excludes 5.
        /// </summary>
        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation,
            int shotType = 0) {
            AudioHandler.PlayPositionalSoundFX("gun_rifle_fire", playerEntity.CurGlobalCenter);

            // Adds a uniform offset in [-Spread, Spread). For example, a Spread of 0.05 with
            // NextDouble 0.25 gives 0.025 - 0.05 = -0.025 radians.
            bulletRotation += (float) (MathUtils.random.NextDouble()*Spread*2 - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity,
                GunDamageModifier);

            // The flash direction comes from HoldRotation plus 270 degrees when flipped, or plus
            // 90 otherwise, and ignores spread; an unflipped 30 degrees gives 120.
            float bulletAngleDeg = (float) GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
                bulletAngleDeg += 270;
            else
                bulletAngleDeg += 90;
            float bulletAngleRad = (float) GeomUtils.DegreeToRadian(bulletAngleDeg);
            int particleCount = MathUtils.random.Next(3, 5);
            for (int i = 0; i < particleCount; i++) {
                float variation = 35;
                // Each particle deviates up to 17.5 degrees to either side of that direction.
                float variationRad = (float) GeomUtils.DegreeToRadian((MathUtils.random.NextDouble()*variation) - variation/2);
                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, bulletAngleRad + variationRad, new Vector2(0.5f, 0.5f), 75);
                // A dynamic light is added once per particle, always at the spawn point.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                particle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(particle);
            }
            _firedAlt = false;
        }

        protected override bool AllowAttack(PlayerEntity playerEntity) {
            // Attacks are refused during the post-reload lockout, during any blend, and while
            // reload is the current animation.
            if (_curDelayAfterReload > 0 || _holdAnimationPlayer.Transitioning ||_holdAnimationPlayer.CurrentAnimation == "reload") {
                return false;
            }

            // An empty clip requests a reload as a side effect and refuses the attack.
            if (AmmoInClip <= 0) {
                Reload();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Melee blends into its animation over a fixed 0.25, whatever transitionTime is; the base
        /// class then handles every action, melee included.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            if(weaponAction == WeaponAction.MELEE)
                _holdAnimationPlayer.TransitionToAnimation("melee", 0.25f);
            base.PerformWeaponAction(playerEntity, weaponAction, transitionTime);
        }
    }
}
