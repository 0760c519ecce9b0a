/*
 * Implements a shotgun that reloads one shell at a time through a chain of reloadBegin,
 * reloadShellSingle and reloadEnd animations. Each completed reloadShellSingle adds a shell and
 * calls Reload for the next one, until the clip is full or the reserve runs out. Holding the left
 * mouse button during a shell load sets _interruptToFire, which ends the chain early and makes
 * Update keep calling PrimaryAttackUpdate until Fire clears the flag. Reload decisions are made
 * only on the local player, which broadcasts each step as a WeaponAction, and PerformWeaponAction
 * applies the same animation steps when given one. The secondary attack and the "fire" keyframe
 * each shoot a single shell with the alternate spread and jerk the aim by a fixed angle.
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
    sealed class CombatShotgun : Shotgun
    {
        private static string _name = "Combat Shotgun";
        private static string _gunItemTextureName = "shotgun_combat";

        private static string _gunAnimationTextureName = "combat_shotgun_base";
        private static string _gunBoneName = "combat_shotgun_base";

        private bool reloadRequest = false;
        /// <summary>
        /// True once the player asks to fire mid shell-load. It makes the next completed shell
        /// finish the reload and is cleared by Fire.
        /// </summary>
        private bool _interruptToFire;

        public CombatShotgun()
            : base(_name, _gunItemTextureName, _gunAnimationTextureName, _gunBoneName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Shotguns/CombatShotgun/combatShotgunDict");
            _gunTexture = _gunDictionary.Texture;
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunAnimationTextureName];

            _inFrontOfPlayer = false;
            BulletSpawnOffset = new Vector2(66, 3); // Offset for spawning bullets
            _hidesBackArm = true;
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_SHOTGUNSHELL);
            SetAmmo(InventoryItemType.AMMO_SHOTGUNSHELL);
            NewInventoryItemType = InventoryItemType.COMBAT_SHOTGUN;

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

        protected override void LoadAnimations()
        {
            // Registers the six animation keys that the reload chain, Update and AllowAttack
            // switch on.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/CombatShotgun/combat_shotgun_fire"));
            AddAnimation("altFire", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/CombatShotgun/combat_shotgun_altFire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/CombatShotgun/combat_shotgun_idle"));
            AddAnimation("reloadBegin", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/CombatShotgun/combat_shotgun_reloadBegin"));
            AddAnimation("reloadShellSingle", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/CombatShotgun/combat_shotgun_reloadShellSingle"));
            AddAnimation("reloadEnd", ContentHandler.GetAnimation("Weapons/Guns/Shotguns/CombatShotgun/combat_shotgun_reloadEnd"));
        }

        /// <summary>
        /// Stores the gun bone's current transform from the hold animation in _gunTranformation.
        /// </summary>
        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int bone1Index = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[bone1Index];
        }

        /// <summary>
        /// Drives the reload chain and the fire keyframe. This handler does not call
        /// base.KeyframeTriggerEvent, so only the cases below react to triggers.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                switch(_holdAnimationPlayer.CurrentAnimation)
                {
                    // After a shot the gun returns to hold, and an empty clip starts reloading
                    // straight away.
                    case "fire":
                    case "altFire":
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                        if (AmmoInClip <= 0)
                        {
                            Reload();
                        }
                        break;

                    // When reloadBegin finishes, Reload runs while the current animation is still
                    // reloadBegin, so it plays the shell sound and moves on to reloadShellSingle.
                    case "reloadBegin":
                        Reload();
                        break;

                    case "reloadShellSingle":
                        // The shell is added when its load animation finishes and is clamped to
                        // ClipSize. Example: with ClipSize 6, 5 loaded becomes 6 and the chain
                        // goes to reloadEnd; 4 loaded becomes 5 and Reload queues another shell.
                        AmmoInClip += 1;

                        if (AmmoInClip > ClipSize)
                        {
                            AmmoInClip = ClipSize;
                        }

                        // A pending fire request ends the chain after this shell so firing can
                        // resume.
                        if (_interruptToFire)
                        {
                            _holdAnimationPlayer.TransitionToAnimation("reloadEnd", 0.05f);
                        }
                        else
                        {
                            if (AmmoInClip < ClipSize)
                            {
                                Reload();
                            }
                            else
                            {
                                _holdAnimationPlayer.TransitionToAnimation("reloadEnd", 0.05f);
                            }
                        }

                        break;

                    case "reloadEnd":
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                        break;
                }
            }
            else if (e.TriggerString == "fire")
            {
                // The "fire" keyframe shoots one shell with the alternate spread from the front
                // upper arm bone, offset by BulletSpawnOffset through a mirror-and-rotate
                // transform. It then kicks HoldRotation by pi/8 (22.5 degrees), in a direction
                // that depends on IsFlipped.
                Vector2 pos = GetGlobalBonePosition(_curPlayerEntity, _curPlayerEntity._frontUpperArmBoneName);

                float rotation = _curPlayerEntity.HoldRotation;

                // Mirrors X when flipped and flips Y before rotating by the hold angle.
                Matrix m_rotation = Matrix.CreateScale(1f * (_curPlayerEntity.IsFlipped ? -1 : 1), -1, 1) * Matrix.CreateRotationZ(rotation);
                Matrix m_translate = Matrix.CreateTranslation(pos.X, pos.Y, 0f);

                Vector2 workingVector2 = Vector2.Transform(BulletSpawnOffset, m_rotation);

                // The unflipped aim is turned by half a turn to match the mirrored spawn
                // transform.
                if (!_curPlayerEntity.IsFlipped)
                    rotation -= (float)Math.PI;

                workingVector2.X += pos.X;
                workingVector2.Y += pos.Y;
                AmmoInClip -= 1;

                // The alternate spread applies only to this Fire call and is restored straight
                // after.
                double heldOriginalSpread = Spread;
                Spread = HeldItem.GetSpread(AltMinSpread, AltMaxSpread, HandlingPercent, _curPlayerEntity.LivingEntityStatusEffects.AccuracyModifier);

                if (AltRecoilOnFire == true)
                {
                    RecoilPosture = true;
                }
                Fire(_curPlayerEntity, _curPlayerEntity.Map, workingVector2, rotation);
                ConsumeAmmo(1);
                SignsOfLife.Network.SteamNetworkClient.SendPlayerGunFire(_curPlayerEntity, _curPlayerEntity.Map, workingVector2, rotation);
                Spread = heldOriginalSpread;
                // Each shot lowers HandlingPercent by a quarter of AltKickVal, never below zero.
                HandlingPercent -= .25f * AltKickVal;
                if (HandlingPercent < 0)
                    HandlingPercent = 0;
                if (_curPlayerEntity.IsFlipped == true)
                    _curPlayerEntity.HoldRotation += ((float)Math.PI/ 8);
                else
                    _curPlayerEntity.HoldRotation -= ((float)Math.PI / 8);
            }
        }

        /// <summary>
        /// Secondary attack for the local player only. After the fire delay and AllowAttack checks,
        /// it starts altFire and shoots one shell at once. Its aim kick is pi/12 (15 degrees),
        /// smaller than the fire keyframe's.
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

            // Secondary fire needs at least 3 shells, yet it takes one shell from the clip and
            // consumes one shell of ammo.
            if (AmmoInClip < 3)
                return;

            Map map = playerEntity.GetMap();

            _curFireTime = 0f;

            _holdAnimationPlayer.TransitionToAnimation("altFire", 0.01f);


            Vector2 pos = GetGlobalBonePosition(playerEntity, playerEntity._frontUpperArmBoneName);

            float rotation = playerEntity.HoldRotation;

            // Unflipped at rotation 0, the offset (66, 3) becomes (66, -3) and is then added to
            // the bone position.
            Matrix m_rotation = Matrix.CreateScale(1f * (playerEntity.IsFlipped ? -1 : 1), -1, 1) * Matrix.CreateRotationZ(rotation);
            Matrix m_translate = Matrix.CreateTranslation(pos.X, pos.Y, 0f);

            Vector2 workingVector2 = Vector2.Transform(BulletSpawnOffset, m_rotation);

            if (!playerEntity.IsFlipped)
                rotation -= (float)Math.PI;

            workingVector2.X += pos.X;
            workingVector2.Y += pos.Y;
            AmmoInClip -= 1;


            // Primary shots keep their spread because the alternate value is restored right after
            // Fire.
            double heldOriginalSpread = Spread;
            Spread = HeldItem.GetSpread(AltMinSpread, AltMaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier);

            if (AltRecoilOnFire == true)
            {
                RecoilPosture = true;
            }

            Fire(playerEntity, map, workingVector2, rotation);
            ConsumeAmmo(1);
            SignsOfLife.Network.SteamNetworkClient.SendPlayerGunFire(playerEntity, map, workingVector2, rotation);
            Spread = heldOriginalSpread;

            HandlingPercent -= .25f * AltKickVal;
            if (HandlingPercent < 0)
                HandlingPercent = 0;
            if (_curPlayerEntity.IsFlipped == true)
                _curPlayerEntity.HoldRotation += ((float)Math.PI / 12);
            else
                _curPlayerEntity.HoldRotation -= ((float)Math.PI / 12);
        }

        /// <summary>
        /// Plays a dry click for the local player when fewer than three shells are loaded, the same
        /// threshold at which SecondaryAttackUpdate refuses to fire.
        /// </summary>
        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);

            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (AmmoInClip < 3)
                {
                    AudioHandler.PlayPositionalSoundFX("gun_dry_fire", playerEntity.CurGlobalCenter);
                }
            }
        }

        /// <summary>
        /// Only switches the animation; the shot itself is not made here.
        /// </summary>
        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.01f);
        }

        /// <summary>
        /// Passes shotType 0 to the base whatever the caller gives. It then clears _interruptToFire
        /// so Update stops forcing PrimaryAttackUpdate, and plays the firing sound at the player's
        /// centre.
        /// </summary>
        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            base.Fire(playerEntity, map, bulletSpawnLocation, bulletRotation, 0);
            
            _interruptToFire = false;
            AudioHandler.PlayPositionalSoundFX("combat_shotgun_fire", playerEntity.CurGlobalCenter);
        }

        /// <summary>
        /// Decides the next reload step, only on the local player. With room in the clip and spare
        /// shells beyond those loaded, it broadcasts RELOAD_SHELL and either continues loading (if
        /// already in reloadBegin or reloadShellSingle) or begins the sequence. Otherwise it
        /// broadcasts HOLD, restores normal play speed and returns to hold. Example: 3 loaded and
        /// GetAmmoRemaining of 3 leaves 0 spare, so the gun returns to hold.
        /// </summary>
        public override void Reload()
        {
            if (_curPlayerEntity != SpaceGame._playerEntity)
                return;

            reloadRequest = false;

            if (AmmoInClip < ClipSize)
            {
                if (GetAmmoRemaining(CurAmmoType) - AmmoInClip > 0)
                {
                    if(_curPlayerEntity == SpaceGame._playerEntity)
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);

                    if (_holdAnimationPlayer.CurrentAnimation == "reloadShellSingle" || _holdAnimationPlayer.CurrentAnimation == "reloadBegin")
                    {
                        AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
                        _holdAnimationPlayer.TransitionToAnimation("reloadShellSingle", 0.05f);
                    }
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("reloadBegin", 0.25f);
                    }
                }
                else
                {
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);

                    _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                    return;
                }
            }
            else
            {
                if (_curPlayerEntity == SpaceGame._playerEntity)
                    SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.HOLD);

                _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
            }
        }

        /// <summary>
        /// For the local player this adds one shell, then lets Reload choose the next step.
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
        /// Draws the whole hold animation, gun bones included, in white with no offset.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        /// <summary>
        /// Replaces the base checks entirely. An attack needs a loaded shell, no transition in
        /// progress and none of the fire or reload animations current, so of the six loaded
        /// animations only a settled hold passes.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (AmmoInClip <= 0)
                return false;

            if (_holdAnimationPlayer.Transitioning == true ||
                _holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "altFire" ||
                _holdAnimationPlayer.CurrentAnimation == "reloadBegin" || _holdAnimationPlayer.CurrentAnimation == "reloadShellSingle" || _holdAnimationPlayer.CurrentAnimation == "reloadEnd")
                return false;

            return ((AmmoInClip > 0) && (_holdAnimationPlayer.Transitioning == false));
        }

        /// <summary>
        /// Spawns 3-4 orange flash particles within a 35 degree cone, each offset by NextDouble
        /// times 35 minus 17.5 degrees, and adds a dynamic light per particle. The firing sound
        /// comes from Fire instead.
        /// </summary>
        protected override void MuzzleFlash(Map map, Vector2 bulletSpawnLocation,  float firedPointAngle)
        {
            int particleCount = MathUtils.random.Next(3, 5);
            for (int i = 0; i < particleCount; i++)
            {
                float angleSpread = 35;
                float randomSpread = (float)(GeomUtils.DegreeToRadian((float)((MathUtils.random.NextDouble() * angleSpread) - (angleSpread / 2))));

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, firedPointAngle + randomSpread, new Vector2(1, 1), 75);

                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                particle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(particle);
            }
        }

        /// <summary>
        /// Runs the base update, then acts only for the local player. A pending fire request with a
        /// loaded shell hands the frame to PrimaryAttackUpdate and skips the rest. The left mouse
        /// button held during a shell load records that request. Holding reload starts Reload only
        /// from a settled hold with room in the clip.
        /// </summary>
        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            if (playerEntity == SpaceGame._playerEntity)
            {
                if (_interruptToFire && AmmoInClip > 0)
                {
                    PrimaryAttackUpdate(gameTime, playerEntity);
                    return;
                }

                if (playerEntity.LeftMouseDown && _holdAnimationPlayer.CurrentAnimation == "reloadShellSingle")
                {
                    _interruptToFire = true;
                }

                if (playerEntity.HoldingReload && AmmoInClip < ClipSize && _holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning)
                {
                    Reload();
                }
            }
        }

        /// <summary>
        /// Applies a given weapon action to the animations. RELOAD_SHELL follows the same
        /// begin-or-continue choice as Reload, and HOLD resets the play speed and returns to hold.
        /// Neither changes any ammo count.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            switch (weaponAction)
            {
                case WeaponAction.RELOAD_SHELL:
                    if (_curPlayerEntity == SpaceGame._playerEntity)
                        SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD_SHELL);

                    if (_holdAnimationPlayer.CurrentAnimation == "reloadShellSingle" || _holdAnimationPlayer.CurrentAnimation == "reloadBegin")
                    {
                        AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
                        _holdAnimationPlayer.TransitionToAnimation("reloadShellSingle", 0.05f);
                    }
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("reloadBegin", 0.25f);
                    }
                    break;

                case WeaponAction.HOLD:

                    _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);

                    break;
            }
        }
    }
}
