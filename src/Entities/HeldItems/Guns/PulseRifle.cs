/*
 * Implements a rifle whose firing, reloading and rifle-butt melee swing all run through one
 * animation player, _holdAnimationPlayer. AllowAttack gates each shot, PlayFireAnimation and Fire
 * produce it, and KeyframeTriggerEvent reacts to triggers from the animations: it returns to the
 * hold pose, completes reloads through ReloadEnd, and opens or closes the melee damage window.
 * Update counts down the post-reload cooldown, starts a reload while the reload key is held, and,
 * while the window is open, deals one 5-point physical hit to the first mob or, failing that, the
 * first other player at the gun bone. Only the local player's instance checks reserve ammo before
 * a reload or starts melee from input; other players' instances always animate Reload and get
 * melee through PerformWeaponAction.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    internal class PulseRifle : Gun
    {
        /// <summary>
        /// The name and item texture name are static because only static members can be passed to
        /// the base constructor call.
        /// </summary>
        private static string _name = "Assault Rifle";
        private static string _gunItemTextureName = "rifle_pulserifle";
        /// <summary>
        /// Bone whose global position, shifted by an offset, is the point Update tests for melee
        /// contact.
        /// </summary>
        protected string _gunBoneName = "pulserifle";
        /// <summary>
        /// Key into the texture dictionary's TextureCollection, read in the constructor to fill
        /// _gunTextureBounds.
        /// </summary>
        protected string _gunTextureName = "pulserifle";
        /// <summary>
        /// Refreshed from the animation player every time CalculateHeldItemPositions runs.
        /// </summary>
        protected BoneTransformation _gunTransformation;
        protected TextureBounds _gunTextureBounds;
        private static Rectangle spriteBounds = new Rectangle(0, 137, 55, 20);
        /// <summary>
        /// Countdown in ms. It is set to _delayAfterReload when the reload animation completes and
        /// reduced by the frame time in each Update. Only a value above zero blocks AllowAttack, so
        /// it can run negative.
        /// </summary>
        private int _curDelayAfterReload;

        private int _delayAfterReload = 200; // ms amount of time that shooting is disabled after you finish reloading (to avoid spam shoot/reload).
        /// <summary>
        /// Melee damage window: the enableCollisions trigger opens it, and it closes after the
        /// first hit or when the melee animation completes.
        /// </summary>
        private bool _collisionsEnabled;

        /// <summary>
        /// Loads the texture dictionary and stats, limits ammo to rifle rounds, registers the four
        /// animations and starts in the hold pose.
        /// </summary>
        public PulseRifle() : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Rifles/PulseRifle/pulseRifleDict");
            _gunTexture = _gunDictionary.Texture;
            FireDelay = 100f; // in MS. (how often a bullet passes through the bullet spawn location.)
            Spread = 0.05;
            ReloadSpeed = 0f; // time to reload in seconds.
            RateOfFire = 4f; // bullets per second.
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunTextureName];
            // Rifle ammo is added to the allowed types before SetAmmo selects it.
            PossibleActualAmmoType.Add(Items.InventoryItemType.AMMO_RIFLE);
            SetAmmo(Items.InventoryItemType.AMMO_RIFLE);
            BulletSpawnOffset = new Vector2(55f, 2f);
            NewInventoryItemType = Items.InventoryItemType.PULSE_RIFLE;
            _hidesBackArm = true;
            // Animations.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_reload"));
            AddAnimation("melee", ContentHandler.GetAnimation("Weapons/Guns/Rifles/PulseRifle/pulse_rifle_butt"));
            // Starts idling in the hold animation as soon as the rifle is built.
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
        /// Every animation ending raises animationComplete, and the branch taken depends on which
        /// animation ended. After fire, the local player with an empty clip tries to reload;
        /// otherwise every case blends back to hold over 0.1 s. After reload, ReloadEnd runs and
        /// the 200 ms cooldown starts. After melee, the damage window closes.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                    {
                        bool enoughAmmo = AmmoInClip > 0;
                        if (enoughAmmo == false)
                        {
                            // Reload can decline when reserve ammo is gone, and
                            // TransitionAnimation shows whether it started; returning early keeps
                            // the hold transition below from overwriting the reload.
                            Reload();
                            if (_holdAnimationPlayer.TransitionAnimation == "reload")
                                return;
                        }
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                        return;
                    }
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    return;
                }
                if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    // Reload finished.
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    // The cooldown starts only once the reload animation has finished, not when it
                    // began.
                    _curDelayAfterReload = _delayAfterReload;
                    return;
                }
                if (_holdAnimationPlayer.CurrentAnimation == "melee")
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    // Update clears the flag only on a hit, so a swing that hit nothing is closed
                    // here.
                    _collisionsEnabled = false;
                }
                return;
            }
            if (e.TriggerString == "enableCollisions")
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
        /// Calls the base reload first, then plays the reload animation over 0.1 s. For the local
        /// player this is skipped when GetAmmoRemaining for the current ammo type is zero or less.
        /// </summary>
        public override void Reload()
        {
            base.Reload();
            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                // Reload if having enough ammo.
                if (GetAmmoRemaining(CurAmmoType) <= 0)
                    return;
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
            }
            else
            {
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
            }
        }

        /// <summary>
        /// Melee starts only for the local player, and only when the animation player is not
        /// transitioning and is not in fire, reload or melee. The MELEE action is sent over the
        /// network before the local 0.25 s transition; PerformWeaponAction handles that same
        /// action.
        /// </summary>
        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity) return;
            if (_holdAnimationPlayer.Transitioning == false && _holdAnimationPlayer.CurrentAnimation != "fire" && _holdAnimationPlayer.CurrentAnimation != "reload" &&
                _holdAnimationPlayer.CurrentAnimation != "melee")
            {
                Network.SteamNetworkClient.SendPlayerWeaponAction(playerEntity, WeaponAction.MELEE);
                _holdAnimationPlayer.TransitionToAnimation("melee", 0.25f);
            }
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // We hold reload key and we aren't reloading and we dont have a full magazine.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize &&
                _holdAnimationPlayer.CurrentAnimation != "reload" &&
                _holdAnimationPlayer.TransitionAnimation != "reload")
                Reload();

            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;

            // The gun bone's global position, offset by (-25, 5), is the melee contact point; it
            // is computed every frame.
            Vector2 gunPosition =
                GetGlobalBonePosition(playerEntity, _gunBoneName, new Vector2(-25, 5)
                );

            // Melee collision with enemies.
            if (_collisionsEnabled && playerEntity.CurChunk != null)
            {
                // Mobs come only from the player's current chunk. The break stops at the first mob
                // hit, so one swing damages at most one mob.
                foreach (LivingEntity enemy in playerEntity.CurChunk.NearbyMobs)
                    if (enemy.IsAtPointSemiOptimized(gunPosition))
                    {
                        enemy.DamagedByDirectDamage(playerEntity, 5.0f, gunPosition, DamageType.PHYSICAL);
                        // Disable collisions so that the swing only deals damage once.
                        _collisionsEnabled = false;
                        break;
                    }

                // Melee collides with other players if no mobs were already hit.
                if (_collisionsEnabled)
                    foreach (PlayerEntity otherPlayer in SpaceGame._map.Players)
                    {
                        // Don't collide with self.
                        if (otherPlayer == playerEntity) continue;

                        // Players are searched over the whole map rather than the chunk; the first
                        // one found at the point takes the hit, and the method returns.
                        if (otherPlayer.IsAtPointSemiOptimized(gunPosition))
                        {
                            // Melee collides with another player.
                            otherPlayer.DamagedByDirectDamage(playerEntity, 5.0f, gunPosition, DamageType.PHYSICAL);
                            _collisionsEnabled = false;
                            return; // Only allow for collision with 1 player.
                        }
                    }
            }
        }

        /// <summary>
        /// Caches the pulserifle bone transformation from the given animation player; the literal
        /// bone name matches the initial value of _gunBoneName.
        /// </summary>
        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {

            int gunIndex = holdAnimationPlayer.GetBoneTransformIndex("pulserifle");

            BoneTransformation tempGunPos = holdAnimationPlayer.BoneTransformations[gunIndex];
            _gunTransformation = tempGunPos;
        }

        /// <summary>
        /// Draws the whole animation rig in white with no extra offset.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        /// <summary>
        /// Restarts fire for each shot; when it ends, KeyframeTriggerEvent sends it back to hold or
        /// into a reload.
        /// </summary>
        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.StartAnimation("fire", true);
        }

        /// <summary>
        /// Plays the fire sound at the player's centre, spawns one 5x5 Round_556 carrying
        /// GunDamageModifier, and emits 3 or 4 orange muzzle-flash particles.
        /// </summary>
        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation,
            float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("gun_rifle_fire", playerEntity.CurGlobalCenter, 0f);
            // Adds a uniform offset in [-Spread, Spread); with Spread 0.05 and NextDouble 0.8 it
            // is 0.8 * 0.1 - 0.05 = 0.03 rad.
            bulletRotation +=
                (float) (MathUtils.random.NextDouble() * (Spread * 2) - Spread);
            EntityHandler.AddTopProjectile(map,
                new Round_556(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, playerEntity, GunDamageModifier));

            // The hold angle in degrees gets 270 added when flipped and 90 otherwise, then
            // converts back to radians as g; HoldRotation 0, unflipped, gives 90° and so g = π/2.
            float f = (float) GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
            {
                f += 270;
            }
            else
            {
                f += 90;
            }

            float g = (float) GeomUtils.DegreeToRadian(f);

            MuzzleFlashParticle blastParticle;

            double maxAngle = 35;
            // The upper bound of Random.Next is exclusive, so this yields 3 or 4 particles.
            int numParticles = MathUtils.random.Next(3, 5);
            for (int i = 0; i < numParticles; i++)

            {
                // Each particle deviates from g by a random angle in [-17.5°, 17.5°), which is
                // half of maxAngle on either side.
                float randAngle = (float) GeomUtils.DegreeToRadian(
                    (float) (MathUtils.random.NextDouble() * maxAngle) - ((float) maxAngle / 2));
                blastParticle = new MuzzleFlashParticle(
                    bulletSpawnLocation,
                    g + randAngle,
                    new Vector2(0.5f, 0.5f), 75);
                // The light call sits inside the loop, so it runs once per particle at the same
                // spot and radius.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5f);

                blastParticle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(blastParticle);
            }
        }

        /// <summary>
        /// Refuses while the post-reload cooldown runs, during any transition, or while fire or
        /// reload is current. With an empty clip it starts Reload and still returns false, so the
        /// shot that triggered the reload is not fired.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_curDelayAfterReload > 0
                || _holdAnimationPlayer.Transitioning ||
                _holdAnimationPlayer.CurrentAnimation == "fire" ||
                _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }
            bool enoughAmmo = AmmoInClip > 0;
            if (enoughAmmo == false)
            {
                Reload();
                return false;
            }
            return true;
        }

        /// <summary>
        /// MELEE always uses a 0.25 s transition, whatever transitionTime was passed; the base
        /// method is then called for every action.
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
