/*
 * Drives a swung weapon from the button press to the hit. The press and hold handlers pass through
 * AllowAttack into Swing, which refuses while a swing or an animation transition is running.
 * PerformWeaponAction drains stamina, resets the per-swing state and starts the attack animation
 * at AttackSpeed. Keyframe triggers then turn collisions on and off and end the swing, after which
 * the weapon returns to its hold or idle pose. Each Update maps the collision points into the
 * world through a bone and, on the local player's machine, sweeps them from the previous frame's
 * positions against nearby mobs and then against tiles.
 */
using System.Collections.Generic;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    /// <summary>
    /// Base for swung weapons. A swing is an animation of the hold player; while the keyframes
    /// enable collisions, the weapon's collision points (relative to the collision bone) are
    /// swept from their last to their current world position, and whatever they cross is hit.
    /// </summary>
    abstract class MeleeWeapon : HeldItem
    {
        /// <summary>
        /// A blur pose starts at 0.5 alpha, so at this rate it lasts about 83 ms, or about five
        /// frames of 16 ms losing 0.096 each.
        /// </summary>
        const float MOTION_BLUR_FADE_PER_MS = 0.006f;

        /// <summary>
        /// The held sprite and the motion blur follow this bone. _curArmCollisionBone starts equal
        /// to it; Update places the collision points on that bone and prefers it when it is set.
        /// </summary>
        protected string _collisionBoneName;
        protected string _curArmCollisionBone;
        protected TextureBounds _collisionBoneTextureBounds;

        /// <summary>
        /// Points relative to the collision bone, already shifted by the sprite origin, so (0, 0)
        /// lies at the bone's position.
        /// </summary>
        List<Vector2> _collisionPoints = new List<Vector2>();
        /// <summary>
        /// World positions of the collision points on the previous frame. The list is emptied at
        /// each new swing.
        /// </summary>
        List<Vector2> _lastGlobalCollisionPoints = new List<Vector2>();
        /// <summary>
        /// Entities already struck in this swing. Each is hit at most once until a new swing or the
        /// end of the animation clears the list.
        /// </summary>
        List<LivingEntity> _hitThisSwing = new List<LivingEntity>();
        /// <summary>
        /// Set just before the one-argument HitEntity is called, which reads it for the damage
        /// position and the bone lookup.
        /// </summary>
        Vector2 _hitLocation;

        /// <summary>
        /// Previous collision-bone poses for motion blur: X, Y position, Z rotation, W alpha.
        /// </summary>
        protected List<Vector4> _previousPositionsRotationsAndAlpha = new List<Vector4>();

        /// <summary>
        /// Stays true from PerformWeaponAction until AnimationCompleted or Unequipped. While it is
        /// set, Swing starts no new swing.
        /// </summary>
        public bool Attacking;
        /// <summary>
        /// Turned on and off by animation keyframes, and turned off when the blade meets a solid
        /// tile.
        /// </summary>
        public bool CollisionsEnabled;
        /// <summary>
        /// When set, each swing attempt sets the player's WarTime to 5000, and the pose between
        /// swings is hold while WarTime is above zero and idle once it is not.
        /// </summary>
        public bool HasWarTime;
        public bool HasMotionBlur;
        public bool IsBladed;
        public bool BlocksMovementWhileAttacking;

        /// <summary>
        /// Sheet of the held sprite drawn at the collision bone, for weapons set up with
        /// LoadSwingAnimationSet.
        /// </summary>
        protected Texture2D _heldTexture;
        /// <summary>
        /// Play speed multiplier of the attack animation: 2 plays it twice as fast. It is reset to
        /// 1 when the hold pose resumes.
        /// </summary>
        public float AttackSpeed = 1f;
        /// <summary>
        /// Multiplies the configured default melee stamina drain for a primary swing;
        /// SecondaryStaminaModifier does the same for a secondary swing.
        /// </summary>
        public float PrimaryStaminaModifier = 1f;
        public float SecondaryStaminaModifier = 1f;
        public float CriticalStaminaModifier = 1.5f;

        /// <summary>
        /// Sets only the category. The name, collision bone, data values and animations stay unset.
        /// </summary>
        public MeleeWeapon()
        {
            Category = "Melee";
        }

        /// <summary>
        /// Damage, speed, weight and collision points come from the weapon data entry named
        /// itemName.
        /// </summary>
        public MeleeWeapon(string itemName, string itemTextureName, string collisionBoneName) : base(itemTextureName)
        {
            Name = itemName;
            _collisionBoneName = collisionBoneName;
            _curArmCollisionBone = collisionBoneName;
            Category = "Melee";

            // Without a data entry, the description, weight, damage and speed keep their defaults.
            MeleeWeaponData meleeWeaponData = Config.GetMeleeWeaponConfigData(itemName);
            if (meleeWeaponData != null)
            {
                Description = meleeWeaponData.Description;
                Weight = meleeWeaponData.Weight;
                MinDamage = meleeWeaponData.MinDamage;
                MaxDamage = meleeWeaponData.MaxDamage;
                AttackSpeed = meleeWeaponData.AttackSpeed;
            }
        }

        /// <summary>
        /// Loads the hold, idle and two attack animations of folder/prefix_*, the held sprite
        /// from the folder's prefixDict and the collision points of the itemName data entry
        /// (given in sprite pixels, kept relative to the sprite's origin).
        /// </summary>
        protected void LoadSwingAnimationSet(string folder, string prefix, string heldTextureName, string itemName)
        {
            // Each name is the folder plus the prefix plus a suffix, as in axe_combo_1 and
            // axeDict.
            string dictionaryPath = folder + prefix + "Dict";
            AddAnimation("hold", ContentHandler.GetAnimation(folder + prefix + "_hold"));
            AddAnimation("idle", ContentHandler.GetAnimation(folder + prefix + "_idle"));
            AddAnimation("primaryAttack", ContentHandler.GetAnimation(folder + prefix + "_combo_1"));
            AddAnimation("secondaryAttack", ContentHandler.GetAnimation(folder + prefix + "_combo_2"));

            _heldTexture = ContentHandler.getTextureDictionary(dictionaryPath).Texture;
            _collisionBoneTextureBounds = ContentHandler.getTextureBounds(heldTextureName, dictionaryPath);

            List<Vector2> collisionPoints = new List<Vector2>();
            MeleeWeaponData meleeWeaponData = Config.GetMeleeWeaponConfigData(itemName);
            if (meleeWeaponData != null)
            {
                // A data point at (30, 4) with origin (8, 4) is kept as (22, 0), which matches how
                // the held sprite is drawn about its origin at the bone.
                Vector2 origin = _collisionBoneTextureBounds.Origin;
                foreach (Vector2 point in meleeWeaponData.CollisionPoints)
                {
                    collisionPoints.Add(point - origin);
                }
            }
            // Replaces the whole list. A missing data entry leaves the list empty, so Update finds
            // no hits.
            CollisionPoints = collisionPoints;
            HasWarTime = true;
            HasMotionBlur = true;
            StartHoldAnimation();
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Weapons without a loaded held sprite or bone name fall back to the base drawing.
            if (_heldTexture == null || _collisionBoneName == null)
            {
                base.DrawHeldItem(spriteBatch);
                return;
            }
            int index = _holdAnimationPlayer.GetBoneTransformIndex(_collisionBoneName);
            // If the hold animation lacks the bone, nothing is drawn at all, not even the base
            // sprite.
            if (index < 0)
            {
                return;
            }
            if (HasMotionBlur)
            {
                // The trail is drawn before the sprite, so the current sprite lies on top of it.
                DrawMotionBlur(spriteBatch, _heldTexture);
            }
            BoneTransformation boneTransformation = _holdAnimationPlayer.BoneTransformations[index];
            spriteBatch.Draw(_heldTexture, boneTransformation.Position, _collisionBoneTextureBounds.Location, Color.White, boneTransformation.Rotation, _collisionBoneTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Copies keep their own swing state and collision point list.
        /// </summary>
        public override InventoryItem Clone()
        {
            MeleeWeapon clone = (MeleeWeapon)base.Clone();
            // The copy starts with an empty sweep, hit record and trail and is not attacking, so
            // it does not inherit a half-finished swing.
            clone._collisionPoints = new List<Vector2>(_collisionPoints);
            clone._lastGlobalCollisionPoints = new List<Vector2>();
            clone._hitThisSwing = new List<LivingEntity>();
            clone._previousPositionsRotationsAndAlpha = new List<Vector4>();
            clone.Attacking = false;
            clone.CollisionsEnabled = false;
            return clone;
        }

        public List<Vector2> CollisionPoints
        {
            get { return _collisionPoints; }
            // Null is stored as an empty list, so the count check and loops in Update never meet
            // null.
            set { _collisionPoints = value ?? new List<Vector2>(); }
        }

        public List<Vector2> LastGlobalCollisionPoints
        {
            get { return _lastGlobalCollisionPoints; }
            set { _lastGlobalCollisionPoints = value; }
        }

        /// <summary>
        /// A press calls ClickedSwing, and each update of a held button calls Swing. Both are
        /// refused for a dying or dead player.
        /// </summary>
        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            if (AllowAttack(playerEntity))
            {
                ClickedSwing(playerEntity, 0);
            }
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            if (AllowAttack(playerEntity))
            {
                Swing(playerEntity, 0);
            }
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
            if (AllowAttack(playerEntity))
            {
                ClickedSwing(playerEntity, 1);
            }
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);
            if (AllowAttack(playerEntity))
            {
                Swing(playerEntity, 1);
            }
        }

        /// <summary>
        /// Melee needs no ammo; a player too tired to swing cannot attack.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            return !playerEntity.Dying && !playerEntity.IsDead;
        }

        /// <summary>
        /// A fresh click: identifier 0 is the primary, 1 the secondary attack.
        /// </summary>
        protected virtual void ClickedSwing(PlayerEntity playerEntity, int identifier)
        {
            // Here a fresh press starts a swing the same way a held button does. Subclasses can
            // override it to treat presses differently.
            Swing(playerEntity, identifier);
        }

        /// <summary>
        /// The button is held: a new swing starts when the last one is over.
        /// </summary>
        protected virtual void Swing(PlayerEntity playerEntity, int identifier)
        {
            // War time is refreshed before the busy check, so holding the button through a swing
            // keeps the combat pose.
            if (HasWarTime)
            {
                playerEntity.WarTime = 5000;
            }
            if (Attacking || _holdAnimationPlayer.Transitioning)
            {
                return;
            }
            // Any identifier other than 0 counts as the secondary attack.
            WeaponAction weaponAction = identifier == 0 ? WeaponAction.PRIMARY_ATTACK : WeaponAction.SECONDARY_ATTACK;
            PerformWeaponAction(playerEntity, weaponAction);
            // Only the local player's swings are sent to the network.
            if (playerEntity == SpaceGame._playerEntity)
            {
                SteamNetworkClient.SendPlayerWeaponAction(playerEntity, weaponAction);
            }
        }

        /// <summary>
        /// Starts the attack animation of the action; stamina is drained as for every melee
        /// swing.
        /// </summary>
        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            string animationName;
            float staminaModifier;
            switch (weaponAction)
            {
                case WeaponAction.PRIMARY_ATTACK:
                    animationName = "primaryAttack";
                    staminaModifier = PrimaryStaminaModifier;
                    break;
                case WeaponAction.SECONDARY_ATTACK:
                    animationName = "secondaryAttack";
                    staminaModifier = SecondaryStaminaModifier;
                    break;
                default:
                    return;
            }
            // A weapon without this animation neither drains stamina nor swings.
            if (!_holdAnimationPlayer.animations.ContainsKey(animationName))
            {
                return;
            }

            // For example, a default drain of 10, a modifier of 1.5 and a cost percent of 0.8 take
            // 10 × 1.5 × 0.8 = 12 stamina.
            float drain = Config.PlayerConfig.StaminaDrainMeleeDefault * staminaModifier * playerEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent;
            playerEntity.AdjustStamina(-drain, true, true);

            if (HasWarTime)
            {
                playerEntity.WarTime = 5000;
            }
            // The player is kept for damage credit, for sounds and for the idle check after the
            // swing.
            _curPlayerEntity = playerEntity;
            // Clearing the previous points stops the first collision frame from sweeping from
            // where the last swing ended.
            LastGlobalCollisionPoints.Clear();
            _hitThisSwing.Clear();
            Attacking = true;
            _holdAnimationPlayer.TransitionToAnimation(animationName, 0.1f);
            // Set after the transition starts, and kept until TransitionToHoldAnimation or
            // StartHoldAnimation resets it to 1.
            _holdAnimationPlayer.PlaySpeedMultiplier = AttackSpeed;
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Trigger strings come from the keyframes of the attack animations. Unknown strings
            // are ignored.
            switch (e.TriggerString)
            {
                case "enableCollisions":
                    CollisionsEnabled = true;
                    PlaySwingSound();
                    break;
                case "disableCollisions":
                    CollisionsEnabled = false;
                    break;
                case "attackStart":
                    AttackPosture = true;
                    break;
                case "animationComplete":
                    AnimationCompleted();
                    break;
            }
        }

        protected override void AnimationCompleted()
        {
            // Resets the per-swing flags and the hit record before returning to a pose, so Swing
            // accepts the next swing.
            Attacking = false;
            CollisionsEnabled = false;
            AttackPosture = false;
            _hitThisSwing.Clear();
            TransitionToHoldAnimation();
        }

        protected virtual void TransitionToHoldAnimation(float transitionTime = 0.25f)
        {
            _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
            string holdName = "hold";
            // After a swing, if war time has run out, the weapon goes straight to idle. If WarTime
            // is still above zero, or there is no idle animation, it returns to hold.
            if (HasWarTime && _curPlayerEntity != null && _curPlayerEntity.WarTime <= 0 && _holdAnimationPlayer.animations.ContainsKey("idle"))
            {
                holdName = "idle";
            }
            if (_holdAnimationPlayer.animations.ContainsKey(holdName))
            {
                _holdAnimationPlayer.TransitionToAnimation(holdName, transitionTime);
            }
        }

        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.PlaySpeedMultiplier = 1f;
            if (_holdAnimationPlayer.animations.ContainsKey("hold"))
            {
                _holdAnimationPlayer.StartAnimation("hold", false);
            }
        }

        /// <summary>
        /// Weapons with war time relax from their combat hold to the idle pose when the fight is
        /// over.
        /// </summary>
        public override void HandleAnimations(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.HandleAnimations(gameTime, playerEntity);
            if (Attacking)
            {
                // During an attack the pose switching is skipped and left to
                // HandleCompletingAnimations.
                HandleCompletingAnimations();
                return;
            }
            // Outside an attack, poses switch here only for weapons that have war time and an idle
            // animation, and never mid-transition, so a blend is not restarted every frame.
            if (!HasWarTime || _holdAnimationPlayer.Transitioning || !_holdAnimationPlayer.animations.ContainsKey("idle"))
            {
                return;
            }
            string poseName = playerEntity.WarTime > 0 ? "hold" : "idle";
            if (_holdAnimationPlayer.CurrentAnimation != poseName)
            {
                // Entering combat snaps to hold in 0.1, while relaxing to idle blends over a
                // slower 0.6.
                _holdAnimationPlayer.TransitionToAnimation(poseName, playerEntity.WarTime > 0 ? 0.1f : 0.6f);
            }
        }

        public override void Unequipped()
        {
            base.Unequipped();
            Attacking = false;
            CollisionsEnabled = false;
            // Stops any swing in progress and drops the blur trail.
            _previousPositionsRotationsAndAlpha.Clear();
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            _curPlayerEntity = playerEntity;
            // Motion blur is updated before the attack checks, so trail poses still fade after the
            // swing ends.
            if (_heldTexture != null && HasMotionBlur)
            {
                HandleMotionBlur(gameTime, _collisionBoneName);
            }

            // Hits are looked for only while a swing is running, its keyframes have enabled
            // collisions and there are points to test.
            if (!Attacking || !CollisionsEnabled || _collisionPoints.Count == 0)
            {
                return;
            }

            // Falls back to the drawing bone when no arm bone is set. A bone missing from the
            // animation means no hits in this frame.
            string boneName = _curArmCollisionBone ?? _collisionBoneName;
            if (boneName == null || _holdAnimationPlayer.GetBoneTransformIndex(boneName) < 0)
            {
                return;
            }

            List<Vector2> curGlobalCollisionPoints = new List<Vector2>(_collisionPoints.Count);
            foreach (Vector2 collisionPoint in _collisionPoints)
            {
                curGlobalCollisionPoints.Add(GetGlobalBonePosition(playerEntity, boneName, collisionPoint));
            }

            // The first frame of a swing has nothing to sweep from, so each point is tested
            // where it is.
            List<Vector2> lastGlobalCollisionPoints = _lastGlobalCollisionPoints;
            // The count check also keeps FindSweepHit from indexing past the end of a last list
            // that is shorter than the current one.
            if (lastGlobalCollisionPoints.Count < curGlobalCollisionPoints.Count)
            {
                lastGlobalCollisionPoints = curGlobalCollisionPoints;
            }
            _lastGlobalCollisionPoints = curGlobalCollisionPoints;

            // Only the swinging player's own machine decides hits; the others see the animation.
            if (playerEntity == SpaceGame._playerEntity)
            {
                // Entities are checked before tiles, so a blade that meets a mob and a block in
                // the same frame still hurts the mob.
                checkEntityCollisions(playerEntity, map, curGlobalCollisionPoints, lastGlobalCollisionPoints);
                // Checked again in case collisions were turned off during the entity pass.
                if (CollisionsEnabled)
                {
                    checkTileCollisions(playerEntity, map, curGlobalCollisionPoints, lastGlobalCollisionPoints);
                }
            }
        }

        void checkEntityCollisions(PlayerEntity playerEntity, Map map, List<Vector2> curGlobalCollisionPoints, List<Vector2> lastGlobalCollisionPoints)
        {
            if (playerEntity.CurChunk == null)
            {
                return;
            }
            Vector2 playerCenter = playerEntity.CurGlobalCenter;
            // The loop runs over a copy, so changes to the chunk's mob list during a hit do not
            // disturb it.
            List<LivingEntity> nearbyMobs = new List<LivingEntity>(playerEntity.CurChunk.NearbyMobs);
            foreach (LivingEntity livingEntity in nearbyMobs)
            {
                // Skips the swinger, the dead or dying, and anything already struck in this swing.
                if (livingEntity == playerEntity || livingEntity.IsDead || livingEntity.Dying || _hitThisSwing.Contains(livingEntity))
                {
                    continue;
                }
                // A cheap distance cut of 400 from the player's center, made before the pixel
                // sweep.
                if (!GeomUtils.isWithin(playerCenter.X, playerCenter.Y, livingEntity.CurGlobalCenter.X, livingEntity.CurGlobalCenter.Y, 400f))
                {
                    continue;
                }
                if (!livingEntity.CanMeleeWeaponHurt(this))
                {
                    continue;
                }
                Vector2? hitPoint = FindSweepHit(curGlobalCollisionPoints, lastGlobalCollisionPoints, point => livingEntity.IsPointColliding(point.X, point.Y));
                // A hit point that is out of line of sight from the player's center does not
                // count.
                if (hitPoint.HasValue && map.IsLineOfSight(playerCenter, hitPoint.Value, null, false))
                {
                    // The entity is recorded before the damage, so it cannot be struck again later
                    // in this swing.
                    _hitThisSwing.Add(livingEntity);
                    HitEntity(livingEntity, hitPoint.Value);
                }
            }
        }

        /// <summary>
        /// Walks each point's path from its last to its current position and gives the first
        /// pixel the test accepts.
        /// </summary>
        protected static Vector2? FindSweepHit(List<Vector2> curGlobalCollisionPoints, List<Vector2> lastGlobalCollisionPoints, System.Func<IntPoint, bool> test)
        {
            // Points are tried in list order, and each path is walked fully before the next, so
            // the earliest listed point that touches wins. The last list must have at least as
            // many entries as the current one.
            for (int i = 0; i < curGlobalCollisionPoints.Count; i++)
            {
                Vector2 cur = curGlobalCollisionPoints[i];
                Vector2 last = lastGlobalCollisionPoints[i];
                // The casts cut the coordinates to integers by rounding toward zero.
                foreach (IntPoint point in GeomUtils.bresenham2d((int)last.X, (int)last.Y, (int)cur.X, (int)cur.Y))
                {
                    if (test(point))
                    {
                        return new Vector2(point.X, point.Y);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A swing that meets a solid block stops dealing hits until the next swing.
        /// </summary>
        protected virtual void checkTileCollisions(PlayerEntity playerEntity, Map map, List<Vector2> curGlobalCollisionPoints, List<Vector2> lastGlobalCollisonPoints)
        {
            // Any tile that is not air counts as solid.
            Vector2? hitPoint = FindSweepHit(curGlobalCollisionPoints, lastGlobalCollisonPoints, point => !map.GetTileAtPoint(new Vector2(point.X, point.Y)).IsAir());
            if (!hitPoint.HasValue)
            {
                return;
            }
            CollisionsEnabled = false;
            // Floor keeps negative coordinates in the right tile: a small negative x gives tile
            // -1, where a cast would give 0.
            int tileX = (int)System.Math.Floor(hitPoint.Value.X / Tile.TILE_WIDTH);
            int tileY = (int)System.Math.Floor(hitPoint.Value.Y / Tile.TILE_HEIGHT);
            HitBlock(playerEntity, map, tileX, tileY, hitPoint.Value);
        }

        public virtual void HitBlock(PlayerEntity playerEntity, Map map, int tileX, int tileY, Vector2 hitLocation)
        {
            // Plays the block sound and a particle burst at the hit point, then calls the
            // coordinate-only overload.
            PlayHitBlockSoundFX(map.GetTileSafe(tileX, tileY));
            ParticleHandler.TriggerManagedOnce("ParticleEffects/melee_hit_block", hitLocation, ParticleDepth.OVER_LIGHTING);
            HitBlock(playerEntity, map, tileX, tileY);
        }

        /// <summary>
        /// Empty here; this is the hook that overriding weapons fill in with effects on the struck
        /// tile.
        /// </summary>
        public virtual void HitBlock(PlayerEntity playerEntity, Map map, int tileX, int tileY)
        {
        }

        protected virtual void HitEntity(LivingEntity livingEntity, Vector2 hitLocation)
        {
            // The location is stored first because the one-argument overload reads it from the
            // field instead of a parameter.
            _hitLocation = hitLocation;
            HitEntity(livingEntity);
            PlayHitMobSoundFX(hitLocation);
        }

        /// <summary>
        /// Deals a roll between MinDamage and MaxDamage at the hit location (to the bone hit, on a
        /// rigged creature).
        /// </summary>
        protected virtual void HitEntity(LivingEntity livingEntity)
        {
            // With MinDamage 5, MaxDamage 9 and a random draw of 0.25, the hit deals 5 + 0.25 × 4
            // = 6. When MaxDamage is not above MinDamage, exactly MinDamage is dealt.
            float damage = MinDamage;
            if (MaxDamage > MinDamage)
            {
                damage += (float)MathUtils.random.NextDouble() * (MaxDamage - MinDamage);
            }
            // Without a current player, the damage is credited to LivingEntity.World.
            DynamicEntity damager = _curPlayerEntity != null ? (DynamicEntity)_curPlayerEntity : LivingEntity.World;
            RiggedEntity riggedEntity = livingEntity as RiggedEntity;
            if (riggedEntity != null)
            {
                // Rigged creatures take the damage on the bone found at the hit point, and other
                // entities take it directly. Both take it as physical damage.
                Bone bone = riggedEntity.GetBoneAtPoint(_hitLocation);
                riggedEntity.DamagedBoneByDirectDamage(damager, damage, _hitLocation, bone, null, DamageType.PHYSICAL);
            }
            else
            {
                livingEntity.DamagedByDirectDamage(damager, damage, _hitLocation, DamageType.PHYSICAL);
            }
        }

        protected virtual void PlaySwingSound()
        {
            // The swing and block sounds play at the player's center and need a current player;
            // the flesh sound plays at the hit point.
            if (_curPlayerEntity != null)
            {
                AudioHandler.PlayPositionalSoundFX("swing_weapon", _curPlayerEntity.CurGlobalCenter);
            }
        }

        protected virtual void PlayHitMobSoundFX(Vector2 pos)
        {
            AudioHandler.PlayPositionalSoundFX("melee_hit_flesh", pos);
        }

        protected virtual void PlayHitBlockSoundFX(Tile tile)
        {
            if (_curPlayerEntity != null)
            {
                AudioHandler.PlayPositionalSoundFX("melee_hit_block", _curPlayerEntity.CurGlobalCenter);
            }
        }

        /// <summary>
        /// Records the pose of the given bone while attacking, so DrawMotionBlur can draw a
        /// fading trail behind it.
        /// </summary>
        protected void HandleMotionBlur(GameTime gameTime, string boneName, float durationMultiplier = 1f)
        {
            // At 16 ms with a multiplier of 1, each pose loses 0.096 alpha. A multiplier of 2
            // halves that, and the 0.01 floor keeps a zero multiplier from dividing by zero.
            float fade = (float)gameTime.ElapsedGameTime.TotalMilliseconds * MOTION_BLUR_FADE_PER_MS / System.Math.Max(0.01f, durationMultiplier);
            // Walks backward so that RemoveAt does not skip the entry after a removed one.
            for (int i = _previousPositionsRotationsAndAlpha.Count - 1; i >= 0; i--)
            {
                Vector4 posRotAlpha = _previousPositionsRotationsAndAlpha[i];
                posRotAlpha.W -= fade;
                if (posRotAlpha.W <= 0f)
                {
                    _previousPositionsRotationsAndAlpha.RemoveAt(i);
                }
                else
                {
                    // Vector4 is a struct, so the faded copy has to be written back into the list.
                    _previousPositionsRotationsAndAlpha[i] = posRotAlpha;
                }
            }

            // Old poses keep fading after a swing ends, even though no new ones are added.
            if (!Attacking || boneName == null)
            {
                return;
            }
            int index = _holdAnimationPlayer.GetBoneTransformIndex(boneName);
            if (index < 0)
            {
                return;
            }
            BoneTransformation boneTransformation = _holdAnimationPlayer.BoneTransformations[index];
            // Each new pose starts at half opacity and is stored in X, Y, rotation, alpha order.
            _previousPositionsRotationsAndAlpha.Add(new Vector4(boneTransformation.Position.X, boneTransformation.Position.Y, boneTransformation.Rotation, 0.5f));
        }

        protected void DrawMotionBlur(SpriteBatch spriteBatch, Texture2D texture)
        {
            if (texture == null || _collisionBoneTextureBounds == null)
            {
                return;
            }
            // Each pose uses the held sprite's source rectangle and origin, tinted by that pose's
            // alpha.
            foreach (Vector4 posRotAlpha in _previousPositionsRotationsAndAlpha)
            {
                spriteBatch.Draw(texture, new Vector2(posRotAlpha.X, posRotAlpha.Y), _collisionBoneTextureBounds.Location, Color.White * posRotAlpha.W, posRotAlpha.Z, _collisionBoneTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
            }
        }

        public override string GetStatString()
        {
            return "Damage: " + MinDamage + " - " + MaxDamage + "\nSpeed: " + AttackSpeed;
        }
    }
}
