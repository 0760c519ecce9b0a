/*
 * Gives skeleton-animated living entities everything that depends on the pose of their bones. An
 * AnimationPlayer holds the animations and the current bone transformations. The coordinate
 * helpers map points between world space and a bone's own frame, taking mirroring and the entity's
 * rotation into account, and the rest builds on them. Hit testing finds the bone under a point,
 * damage is scaled by that bone's crit level, and stuck projectiles and particles keep their
 * offset in a bone's frame and are moved back onto it every Update. Update advances the animation
 * before moving attachments and pushing players out of solid bones, so both use the new pose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A living entity drawn with a Demina skeleton. The rig hangs from (X + _animationOffsetX,
    /// Y + _animationOffsetY); bones give the hit boxes, crit zones, attachment points for stuck
    /// projectiles and particles, and the positions that attacks and effects come from.
    /// </summary>
    abstract class RiggedEntity : LivingEntity
    {
        public AnimationPlayer _animationPlayer;
        /// <summary>
        /// Extra rigs tested after the body bones; one that is hit is kept in _justHitRig until the
        /// next damage call.
        /// </summary>
        public List<AdditionalRig> _additionalRigs = new List<AdditionalRig>();
        public AdditionalRig _justHitRig;
        /// <summary>
        /// Bone indices from the first animation that has keyframes; AddAnimation fills this list
        /// only once.
        /// </summary>
        public List<int> _particleEmitBoneIDs = new List<int>();
        public bool _skipNextDraw;
        public string _bestiaryAnimation = "idle";
        public Color _drawColor = Color.White;

        protected List<string> _critBoneNames = new List<string>();
        protected List<string> _ignoreCollisionBoneNames = new List<string>();
        protected List<string> _playerCollisionBoneNames = new List<string>();
        protected bool _collidesWithPlayer;

        /// <summary>
        /// Maps each stuck entity to the name of the bone it follows; kept in step with the base
        /// class's _attachedDynamicEntities list.
        /// </summary>
        protected Dictionary<DynamicEntity, string> _attachedDynamicEntityBoneDict = new Dictionary<DynamicEntity, string>();
        protected Dictionary<CollisionParticle, string> _attachedParticleBoneDict = new Dictionary<CollisionParticle, string>();
        /// <summary>
        /// Remembered so that animations added after Hide also come in with the bone hidden.
        /// </summary>
        private HashSet<string> _hiddenBoneNames = new HashSet<string>();

        #region Humanoid rig (players and human NPCs)

        public string _headBoneName = "man_head";
        public string _neckBoneName = "man_neck";
        public string _ribcageBoneName = "man_ribcage";
        public string _stomachBoneName = "man_stomach";
        public string _pelvisBoneName = "man_pelvis";
        public string _backBoneName = "man_back";
        public string _frontUpperArmBoneName = "man_upperarm_front";
        public string _frontForearmBoneName = "man_forearm_front";
        public string _frontHandBoneName = "man_hand_front";
        public string _backUpperArmBoneName = "man_upperarm_back";
        public string _backForearmBoneName = "man_forearm_back";
        public string _backHandBoneName = "man_hand_back";
        public string _frontThighBoneName = "man_thigh_front";
        public string _frontLowerLegBoneName = "man_lowerleg_front";
        public string _frontFootBoneName = "man_foot_front";
        public string _backThighBoneName = "man_thigh_back";
        public string _backLowerLegBoneName = "man_lowerleg_back";
        public string _backFootBoneName = "man_foot_back";

        public string _curHeadTextureName;
        public string _curHeadTextureName_base = "male_head";
        public string _curHeadTextureNameFemale_base = "female_head";
        public string _curHeadTextureName_colorComponent;
        public string _curHeadTextureName_variationComponent;
        public string _curHairTextureName;
        public string _curHairTextureName_colorComponent;
        public string _curHairTextureName_variationComponent;
        public string _curFacialHairTextureName;
        public string _curFacialHairTextureName_base = "male";
        public string _curFacialHairTextureName_variationComponent;
        public string _curRatTailTextureName;
        public string _curNeckTextureName;
        public string _curTorsoTextureName;
        public string _curRibcageTextureName;
        public string _curStomachTextureName;
        public string _curPelvisTextureName;
        public string _curUpperarmTextureName;
        public string _curForearmTextureName;
        public string _curHandTextureName;
        public string _curThighTextureName;
        public string _curLowerlegTextureName;
        public string _curFootTextureName;
        public string _curBackpackTextureName;
        public string _curFlapTextureName;

        #endregion

        public RiggedEntity(int width, int height)
            : this(0f, 0f, width, height)
        {
        }

        public RiggedEntity(float x, float y, int width, int height)
            : base(x, y, width, height)
        {
            _animationPlayer = new AnimationPlayer();
            // Keyframe triggers from any animation go to the virtual KeyframeTriggerEvent, which
            // subclasses override.
            _animationPlayer.KeyframeTriggerEvent += new KeyframeTriggerEventHandler(KeyframeTriggerEvent);
        }

        /// <summary>Only the player that this machine controls.</summary>
        public bool IsLocalPlayer
        {
            get { return this == SpaceGame._playerEntity; }
        }

        #region Animations

        /// <summary>
        /// Adds an animation to the rig. Up to five bones of the first animation, spread over the
        /// rig, become the places that status effect particles come from: each status effect
        /// reserves five particle IDs, one per emit bone.
        /// </summary>
        public void AddAnimation(string name, Animation animation)
        {
            if (animation == null)
                return;
            _animationPlayer.AddAnimation(name, animation);

            // Step (boneCount + 4) / 5 is boneCount / 5 rounded up, giving at most five evenly
            // spread bones. With 12 bones the step is 3, giving 0, 3, 6 and 9; with 23 bones it is
            // 5, giving 0, 5, 10, 15 and 20; with 3 bones it is 1. With 0 bones the loop never
            // runs.
            if (_particleEmitBoneIDs.Count == 0 && animation.Keyframes.Count > 0)
            {
                int boneCount = animation.Keyframes[0].Bones.Count;
                for (int i = 0; i < boneCount; i += (boneCount + 4) / 5)
                {
                    _particleEmitBoneIDs.Add(i);
                }
            }
            foreach (string boneName in _hiddenBoneNames)
            {
                SetBoneHidden(animation, boneName, true);
            }
        }

        public void StartAnimation(string name)
        {
            // Names that were never added are ignored.
            if (_animationPlayer.Animations.ContainsKey(name))
            {
                _animationPlayer.StartAnimation(name, false);
            }
        }

        public virtual void UpdateAnimations(GameTime gameTime)
        {
            if (!string.IsNullOrEmpty(_animationPlayer.CurrentAnimation))
            {
                _animationPlayer.Update(gameTime);
            }
        }

        /// <summary>Blends into an animation that plays once.</summary>
        protected void PlayAnimationOnce(string animationName)
        {
            if (_animationPlayer.Animations.ContainsKey(animationName))
            {
                // The speed is reset so a speed set for an earlier animation does not carry over;
                // unknown names are ignored.
                _animationPlayer.PlaySpeedMultiplier = 1f;
                _animationPlayer.TransitionToAnimation(animationName, 0.25f);
            }
        }

        /// <summary>Hook for the rig's keyframe triggers; subclasses react to their own.</summary>
        protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
        }

        /// <summary>Hides a bone in every animation of the rig, including ones added later.</summary>
        public void Hide(string boneName)
        {
            _hiddenBoneNames.Add(boneName);
            foreach (Animation animation in _animationPlayer.Animations.Values)
            {
                SetBoneHidden(animation, boneName, true);
            }
        }

        public void Unhide(string boneName)
        {
            // Clears the flag in every keyframe, including any keyframe whose own data hid the
            // bone.
            _hiddenBoneNames.Remove(boneName);
            foreach (Animation animation in _animationPlayer.Animations.Values)
            {
                SetBoneHidden(animation, boneName, false);
            }
        }

        private static void SetBoneHidden(Animation animation, string boneName, bool hidden)
        {
            foreach (Keyframe keyframe in animation.Keyframes)
            {
                // Animations that lack the bone are left alone.
                if (keyframe.Bones.Contains(boneName))
                {
                    keyframe.Bones[boneName].Hidden = hidden;
                }
            }
        }

        public bool IsBoneHidden(string boneName)
        {
            // A hidden bone is reported from the set even before an animation has started.
            if (_hiddenBoneNames.Contains(boneName))
                return true;
            Keyframe keyframe = GetCurrentKeyframe();
            return keyframe != null && keyframe.Bones.Contains(boneName) && keyframe.Bones[boneName].Hidden;
        }

        protected Keyframe GetCurrentKeyframe()
        {
            Animation animation;
            // Null when nothing is playing, the name is unknown, or the animation has no
            // keyframes.
            if (string.IsNullOrEmpty(_animationPlayer.CurrentAnimation) || !_animationPlayer.Animations.TryGetValue(_animationPlayer.CurrentAnimation, out animation))
                return null;
            if (animation.Keyframes.Count == 0)
                return null;
            // The player's index is clamped into range, so a stale or negative index still yields
            // a keyframe.
            int index = Math.Min(Math.Max(_animationPlayer.CurrentKeyframeIndex, 0), animation.Keyframes.Count - 1);
            return animation.Keyframes[index];
        }

        #endregion

        #region Bones

        /// <summary>True when the rig is drawn mirrored (flip, undone for rigs drawn facing right).</summary>
        protected bool IsRigMirrored()
        {
            // Mirrored when exactly one of ReversedDirection and IsFlipped is true; when both are
            // true, the rig is drawn unmirrored.
            return ReversedDirection ? !IsFlipped : IsFlipped;
        }

        public Vector2 GetRigOrigin()
        {
            // Built from X and Y; DrawInWorld uses DisplayPos and the map's offset instead, so the
            // two can differ.
            return new Vector2(X + _animationOffsetX, Y + _animationOffsetY);
        }

        /// <summary>
        /// World position of a point given in the bone's own frame (textureOffsetPosition), or
        /// of the bone itself for Vector2.Zero. Unknown bones give the rig origin.
        /// </summary>
        public Vector2 GetGlobalBonePosition(string boneName)
        {
            return GetGlobalBonePosition(boneName, Vector2.Zero);
        }

        public virtual Vector2 GetGlobalBonePosition(string boneName, Vector2 textureOffsetPosition)
        {
            int boneIndex = _animationPlayer.GetBoneTransformIndex(boneName);
            // An unknown bone, or one with no transformation yet, falls back to the rig origin
            // instead of throwing.
            if (boneIndex < 0 || _animationPlayer.BoneTransformations == null || boneIndex >= _animationPlayer.BoneTransformations.Length)
                return GetRigOrigin();
            return GetGlobalBonePosition(boneIndex, textureOffsetPosition);
        }

        /// <summary>
        /// This overload does no range check; callers must pass an index into BoneTransformations.
        /// </summary>
        public Vector2 GetGlobalBonePosition(int boneIndex, Vector2 textureOffsetPosition)
        {
            Vector2 origin = GetRigOrigin();
            BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[boneIndex];
            Vector2 newPos;
            if (IsRigMirrored())
            {
                // When mirrored, the bone's X, the offset's X and the bone's rotation are negated
                // about the origin. With origin (100, 50), a bone at (10, 0) with no rotation and
                // offset (5, 0), the result is (115, 50) unmirrored and (85, 50) mirrored.
                Vector2 bPos = new Vector2(origin.X - boneTransformation.Position.X, origin.Y + boneTransformation.Position.Y);
                newPos = GeomUtils.rotatePoint(new Vector2(bPos.X - textureOffsetPosition.X, bPos.Y + textureOffsetPosition.Y), bPos, -boneTransformation.Rotation);
            }
            else
            {
                Vector2 bPos = new Vector2(origin.X + boneTransformation.Position.X, origin.Y + boneTransformation.Position.Y);
                newPos = GeomUtils.rotatePoint(new Vector2(bPos.X + textureOffsetPosition.X, bPos.Y + textureOffsetPosition.Y), bPos, boneTransformation.Rotation);
            }
            // The entity's own rotation turns the whole rig about its origin, applied last.
            if (Math.Abs(_rotation) > Single.Epsilon)
            {
                newPos = GeomUtils.rotatePoint(newPos, origin, _rotation);
            }
            return newPos;
        }

        public Vector2 GetGlobalBoneOrigin(int boneIndex)
        {
            // Unlike the name-based overload, an invalid index falls back to CurGlobalCenter
            // rather than the rig origin.
            if (_animationPlayer.BoneTransformations == null || boneIndex < 0 || boneIndex >= _animationPlayer.BoneTransformations.Length)
                return CurGlobalCenter;
            return GetGlobalBonePosition(boneIndex, Vector2.Zero);
        }

        public Vector2 GetGlobalBoneOrigin(Bone bone)
        {
            return GetGlobalBonePosition(bone.Name, Vector2.Zero);
        }

        /// <summary>The bone's rotation in the world, as drawn.</summary>
        public float GetGlobalBoneRotation(string boneName)
        {
            int boneIndex = _animationPlayer.GetBoneTransformIndex(boneName);
            if (boneIndex < 0)
                return _rotation;
            float rotation = _animationPlayer.BoneTransformations[boneIndex].Rotation;
            // Negated when mirrored, to match how GetGlobalBonePosition mirrors rotation, then the
            // entity's rotation is added.
            return (IsRigMirrored() ? -rotation : rotation) + _rotation;
        }

        /// <summary>
        /// The inverse of GetGlobalBonePosition: the offset in the bone's frame of a world point.
        /// </summary>
        public Vector2 GetBoneLocalOffset(string boneName, Vector2 globalPoint)
        {
            int boneIndex = _animationPlayer.GetBoneTransformIndex(boneName);
            if (boneIndex < 0)
                return Vector2.Zero;
            Vector2 origin = GetRigOrigin();
            // Undoes the same steps as GetGlobalBonePosition in reverse order: entity rotation
            // first, then bone rotation about the bone's position. With the example there, (115,
            // 50) unmirrored gives back (5, 0).
            if (Math.Abs(_rotation) > Single.Epsilon)
            {
                globalPoint = GeomUtils.rotatePoint(globalPoint, origin, -_rotation);
            }
            BoneTransformation boneTransformation = _animationPlayer.BoneTransformations[boneIndex];
            if (IsRigMirrored())
            {
                Vector2 bPos = new Vector2(origin.X - boneTransformation.Position.X, origin.Y + boneTransformation.Position.Y);
                Vector2 q = GeomUtils.rotatePoint(globalPoint, bPos, boneTransformation.Rotation) - bPos;
                // The X flip mirrors the negated offset X used when going back to world space.
                return new Vector2(-q.X, q.Y);
            }
            else
            {
                Vector2 bPos = new Vector2(origin.X + boneTransformation.Position.X, origin.Y + boneTransformation.Position.Y);
                return GeomUtils.rotatePoint(globalPoint, bPos, -boneTransformation.Rotation) - bPos;
            }
        }

        public virtual Bone GetBoneByName(string boneName)
        {
            Keyframe keyframe = GetCurrentKeyframe();
            // Read from the current keyframe, so flags such as Hidden are those of the pose now
            // playing.
            if (keyframe == null || !keyframe.Bones.Contains(boneName))
                return null;
            return keyframe.Bones[boneName];
        }

        /// <summary>
        /// The front-most visible bone whose texture covers the point (a non-transparent pixel;
        /// failing that, the first whose sprite box holds it), or null. Bones listed in
        /// _ignoreCollisionBoneNames are skipped.
        /// </summary>
        public virtual Bone GetBoneAtPoint(Vector2 globalPosition)
        {
            // The pixel-exact pass runs first; the sprite-box pass runs only when it finds
            // nothing, which catches points over transparent pixels.
            return GetBoneAtPoint(globalPosition, true, null) ?? GetBoneAtPoint(globalPosition, false, null);
        }

        protected Bone GetBoneAtPoint(Vector2 globalPosition, bool precise, ICollection<string> onlyBoneNames)
        {
            Animation anim;
            if (string.IsNullOrEmpty(_animationPlayer.CurrentAnimation) || !_animationPlayer.Animations.TryGetValue(_animationPlayer.CurrentAnimation, out anim))
                return null;
            Keyframe keyframe = GetCurrentKeyframe();
            if (keyframe == null || _animationPlayer.BoneTransformations == null)
                return null;

            Vector2 origin = GetRigOrigin();
            // The world point is brought into the rig's unmirrored frame: undo the entity's
            // rotation, make it relative to the origin, and negate X when mirrored.
            Vector2 localPos = globalPosition;
            if (Math.Abs(_rotation) > Single.Epsilon)
            {
                localPos = GeomUtils.rotatePoint(localPos, origin, -_rotation);
            }
            localPos -= origin;
            if (IsRigMirrored())
            {
                localPos.X = -localPos.X;
            }

            // Walks the bones from last to first, so the front-most is the one at the end of the
            // keyframe's list.
            for (int a = keyframe.Bones.Count - 1; a >= 0; a--)
            {
                Bone b = keyframe.Bones[a];
                // Bones with no valid texture index cannot be hit.
                if (b.Hidden || b.TextureIndex < 0 || b.TextureIndex >= anim.Textures.Count)
                    continue;
                if (_ignoreCollisionBoneNames.Contains(b.Name) || (onlyBoneNames != null && !onlyBoneNames.Contains(b.Name)))
                    continue;

                int boneIndex = _animationPlayer.GetBoneTransformIndex(b.Name);
                if (boneIndex < 0 || boneIndex >= _animationPlayer.BoneTransformations.Length)
                    continue;

                BoneTransformation matrix = _animationPlayer.BoneTransformations[boneIndex];
                TextureEntry te = anim.Textures[b.TextureIndex];
                TextureBounds t = te.TextureBounds;
                if (t == null)
                    continue;

                // Puts the point in the sprite's own pixel space, with the bone's position at the
                // texture origin; the next line undoes the bone's rotation about that origin.
                Vector2 relPos = new Vector2(localPos.X - matrix.Position.X + t.Origin.X, localPos.Y - matrix.Position.Y + t.Origin.Y);
                Vector2 rotatedRelPos = GeomUtils.rotatePoint(relPos, t.Origin, -matrix.Rotation);
                if (b.TextureFlipHorizontal)
                {
                    // A flipped texture is mirrored within its box, so the pixel tested matches
                    // the one drawn.
                    rotatedRelPos.X = t.Location.Width - rotatedRelPos.X;
                }
                if (b.TextureFlipVertical)
                {
                    rotatedRelPos.Y = t.Location.Height - rotatedRelPos.Y;
                }

                // Strict comparisons, so a point exactly on the box edge is a miss.
                if (rotatedRelPos.X > 0 && rotatedRelPos.X < t.Location.Width && rotatedRelPos.Y > 0 && rotatedRelPos.Y < t.Location.Height)
                {
                    // Box mode, or a sprite with no texture to sample, accepts the box hit.
                    if (!precise || te.Texture == null)
                        return b;

                    // Converts to sheet coordinates, since t.Location is where the sprite sits in
                    // the texture.
                    int tX = (int)(t.Location.X + rotatedRelPos.X);
                    int tY = (int)(t.Location.Y + rotatedRelPos.Y);
                    if (!TextureUtils.IsPixelOnTextureTransparent(te.Texture, tX, tY))
                        return b;
                }
            }
            return null;
        }

        /// <summary>
        /// Rough radius first, then the bones' sprite boxes, then any additional rigs (which are
        /// remembered in _justHitRig so the hit can be passed on to them).
        /// </summary>
        public override bool IsAtPointSemiOptimized(Vector2 point)
        {
            // The cheap radius test rules out far points before any bone math.
            if (!IsWithinRoughBoundingRadius(point))
                return false;
            // Body bones are tested by sprite box only, not per pixel.
            if (GetBoneAtPoint(point, false, null) != null)
                return true;
            foreach (AdditionalRig rig in _additionalRigs)
            {
                if (rig.IsAtPoint(point))
                {
                    // Remembered so the next damage call passes the hit on through HitJustHitRig.
                    _justHitRig = rig;
                    return true;
                }
            }
            return false;
        }

        public override bool IsPointColliding(int checkX, int checkY)
        {
            // Dying entities never collide, so shots pass through them.
            return !Dying && IsAtPointSemiOptimized(new Vector2(checkX, checkY));
        }

        #endregion

        #region Attachments

        /// <summary>Sticks an entity (arrow, dart, thrown item) to the bone it hit.</summary>
        public void AttachDynamicEntityToBone(DynamicEntity dynamicEntity, Bone bone)
        {
            if (bone == null || dynamicEntity == null)
                return;
            // The offset and the angle difference are stored in the bone's frame, so the entity
            // keeps the same place and angle relative to the bone as the bone moves.
            dynamicEntity._diffPos = GetBoneLocalOffset(bone.Name, new Vector2(dynamicEntity.X, dynamicEntity.Y));
            dynamicEntity._diffAngle = dynamicEntity._rotation - GetGlobalBoneRotation(bone.Name);
            dynamicEntity._attachedToDynamicEntity = this;
            // The indexer overwrites, so attaching the same entity again moves it to the new bone.
            _attachedDynamicEntityBoneDict[dynamicEntity] = bone.Name;
            _attachedDynamicEntities.Add(dynamicEntity);
        }

        /// <summary>Sticks a particle to the bone it hit, keeping its offset in that bone's frame.</summary>
        public void AttachParticleToBone(CollisionParticle collisionParticle, Bone bone)
        {
            if (bone == null)
                return;
            collisionParticle._attachOffset = GetBoneLocalOffset(bone.Name, new Vector2(collisionParticle.X, collisionParticle.Y));
            _attachedParticleBoneDict[collisionParticle] = bone.Name;
            _attachedParticles.Add(collisionParticle);
        }

        public override void UpdateAttachedDynamicEntities()
        {
            foreach (KeyValuePair<DynamicEntity, string> attached in _attachedDynamicEntityBoneDict)
            {
                DynamicEntity dynamicEntity = attached.Key;
                // Recomputed every Update from the stored offset, so a stuck entity follows the
                // bone's animated position and rotation.
                Vector2 pos = GetGlobalBonePosition(attached.Value, dynamicEntity._diffPos);
                dynamicEntity.X = pos.X;
                dynamicEntity.Y = pos.Y;
                dynamicEntity._rotation = GetGlobalBoneRotation(attached.Value) + dynamicEntity._diffAngle;
                // Display rotation is set to the same value as _rotation.
                dynamicEntity._displayRot = dynamicEntity._rotation;
            }
        }

        public override void UpdateAttachedParticlePositions()
        {
            // Dead particles are copied to a list first, because DetachParticle removes them from
            // the dictionary, which cannot change while it is being enumerated.
            foreach (CollisionParticle dead in _attachedParticleBoneDict.Keys.Where(p => p.IsDead).ToList())
            {
                DetachParticle(dead);
            }
            foreach (KeyValuePair<CollisionParticle, string> attached in _attachedParticleBoneDict)
            {
                Vector2 pos = GetGlobalBonePosition(attached.Value, attached.Key._attachOffset);
                attached.Key.X = pos.X;
                attached.Key.Y = pos.Y;
            }
        }

        public override void DetachDynamicEntity(DynamicEntity dynamicEntity)
        {
            base.DetachDynamicEntity(dynamicEntity);
            // Removed from both the bone map and the list, so the entity stops following the bone.
            _attachedDynamicEntityBoneDict.Remove(dynamicEntity);
            _attachedDynamicEntities.Remove(dynamicEntity);
        }

        public override void DetachParticle(CollisionParticle collisionParticle)
        {
            base.DetachParticle(collisionParticle);
            _attachedParticleBoneDict.Remove(collisionParticle);
            _attachedParticles.Remove(collisionParticle);
        }

        #endregion

        #region Damage

        public float GetCritMultiplierForBone(Bone bone, string boneName)
        {
            return GetCritMultiplier(GetBoneCritLevel(bone, boneName));
        }

        /// <summary>Level 2 for the bones in _critBoneNames, level 1 otherwise.</summary>
        protected virtual int GetBoneCritLevel(Bone bone, string boneName)
        {
            // The bone's own name wins; the separate name is used only when no Bone object is
            // given.
            string name = bone != null ? bone.Name : boneName;
            if (name != null && _critBoneNames.Contains(name))
                return 2;
            return 1;
        }

        protected virtual float GetCritMultiplier(int critLevel)
        {
            // Level 0 cancels damage, level 2 doubles it, and any other level leaves it unchanged.
            switch (critLevel)
            {
                case 0:
                    return 0f;
                case 2:
                    return 2f;
                default:
                    return 1f;
            }
        }

        public void DamagedBoneByProjectile(DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, Bone bone, string boneName, DamageType damageType)
        {
            DamagedBoneByProjectile(entityDamager, projectile, collisionPoint, bone, boneName, GetCritMultiplierForBone(bone, boneName), damageType);
        }

        /// <summary>A projectile hit on a bone: the bone's crit multiplier scales the rolled damage.</summary>
        public virtual void DamagedBoneByProjectile(DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, Bone bone, string boneName, float criticalMultiplier, DamageType damageType)
        {
            // A roll of 10 on a bone in _critBoneNames becomes 20, and that scaled value goes to
            // DealDamage, the bone hook and the just-hit rig alike.
            float damage = RollProjectileDamage(projectile) * criticalMultiplier;
            // Damage is dealt first; the bone hook, the extra rig, the projectile's effects and
            // DamagedByEntity follow in that order.
            DealDamage(damage, projectile.ArmorPiercingFlat, projectile.ArmorPiercingPercent, entityDamager, damageType, collisionPoint, bone, boneName);
            DamagedBone(entityDamager, damage, collisionPoint, bone, boneName, damageType);
            HitJustHitRig(damage);
            projectile.ApplyEffects(this, collisionPoint, bone);
            DamagedByEntity(entityDamager);
        }

        public virtual void DamagedBoneByDirectDamage(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, Bone bone, string boneName, DamageType damageType)
        {
            float criticalMultiplier = GetCritMultiplierForBone(bone, boneName);
            // The raw damage and the multiplier go in separately here, while the hook and the rig
            // receive the product.
            DamagedByDirectDamage(entityDamager, damage, collisionPoint, criticalMultiplier, damageType, bone, boneName, 0f);
            DamagedBone(entityDamager, damage * criticalMultiplier, collisionPoint, bone, boneName, damageType);
            HitJustHitRig(damage * criticalMultiplier);
        }

        /// <summary>Hook run after a bone took a hit (stagger, break off armour...).</summary>
        protected virtual void DamagedBone(DynamicEntity entityDamager, float damageDealt, Vector2 collisionPoint, Bone bone, string boneName, DamageType damageType)
        {
        }

        private void HitJustHitRig(float damage)
        {
            if (_justHitRig != null)
            {
                AdditionalRig rig = _justHitRig;
                // Cleared before the call so each rig match in IsAtPointSemiOptimized passes on at
                // most one hit.
                _justHitRig = null;
                HitAdditionalRig(rig, damage);
            }
        }

        /// <summary>Hook for rigs with parts of their own (turrets) that react to being hit.</summary>
        public virtual void HitAdditionalRig(AdditionalRig addRig, float damage)
        {
        }

        #endregion

        #region Update and draw

        public override void Update(GameTime gameTime, Map map)
        {
            // Base update first so the position is settled; then the animation advances, and
            // attachments and player pushing use the new pose, which keeps them from lagging a
            // frame behind.
            base.Update(gameTime, map);

            UpdateAnimations(gameTime);
            UpdateAttachedDynamicEntities();
            UpdateAttachedParticlePositions();

            if (_collidesWithPlayer && !Dying && _map != null)
            {
                PushPlayersOutOfBones();
            }
        }

        /// <summary>
        /// Bodies listed in _playerCollisionBoneNames are solid to players: a player inside one
        /// is pushed sideways out of it.
        /// </summary>
        private void PushPlayersOutOfBones()
        {
            foreach (PlayerEntity player in _map.Players)
            {
                if (!IsWithinRoughBoundingRadius(player.CurGlobalCenter))
                    continue;

                // The push goes away from the entity's center: a player to its left moves left.
                float side = player.CurGlobalCenter.X < CurGlobalCenter.X ? -1f : 1f;
                // At most 16 steps of 2 pixels, so a player is moved at most 32 pixels per Update.
                // Velocity pointing back toward the entity is zeroed: with side -1, a positive
                // VelX gives a negative product and is cleared.
                for (int step = 0; step < 16 && IsPlayerInCollisionBones(player); step++)
                {
                    player.X += side * 2f;
                    if (player.VelX * side < 0f)
                        player.VelX = 0f;
                }
            }
        }

        private bool IsPlayerInCollisionBones(PlayerEntity player)
        {
            float midY = player.Y + player.Height / 2;
            // Three probes in sprite-box mode, limited to the solid bones: the left and right
            // edges at mid-height, and the bottom center 2 pixels above the feet.
            return GetBoneAtPoint(new Vector2(player.X, midY), false, _playerCollisionBoneNames) != null
                || GetBoneAtPoint(new Vector2(player.X + player.Width, midY), false, _playerCollisionBoneNames) != null
                || GetBoneAtPoint(new Vector2(player.CurGlobalCenter.X, player.Y + player.Height - 2), false, _playerCollisionBoneNames) != null;
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Nothing is drawn until an animation has been started.
            if (IsDead || string.IsNullOrEmpty(_animationPlayer.CurrentAnimation))
                return;
            // The map's offset for this entity is added to X only.
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            _animationPlayer.Draw(spriteBatch, new Vector2(offsetX + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY),
                IsRigMirrored(), false, _rotation, _drawColor, Vector2.One, SpaceGame.GetCamera().get_transformation());
        }

        /// <summary>
        /// Draws one sprite of the animation's texture dictionary on a bone, in rig space (the
        /// caller's matrix places the rig), with the current keyframe's flips. Hidden bones and
        /// null sprites are skipped.
        /// </summary>
        protected void DrawBone(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref Animation animation, ref string boneName, ref string spriteName, Color color)
        {
            if (spriteName == null || animation.TDict == null || !animation.TDict.TextureCollection.ContainsKey(spriteName))
                return;
            int boneIndex = animationPlayer.GetBoneTransformIndex(boneName);
            if (boneIndex < 0 || animationPlayer.CurrentKeyframeIndex >= animation.Keyframes.Count)
                return;
            // Bones are looked up by transform index in the current keyframe; only the upper bound
            // of the keyframe index is checked here.
            Bone bone = animation.Keyframes[animationPlayer.CurrentKeyframeIndex].Bones[boneIndex];
            if (bone.Hidden)
                return;

            Vector2 scale = animationPlayer.BoneTransformations[boneIndex].Scale;
            // Flips are drawn as negative scale instead of SpriteEffects, so the bone's rotation
            // and origin still apply.
            if (bone.TextureFlipHorizontal) scale.X *= -1;
            if (bone.TextureFlipVertical) scale.Y *= -1;
            TextureBounds bounds = animation.TDict.TextureCollection[spriteName];
            spriteBatch.Draw(animation.TDict.Texture, animationPlayer.BoneTransformations[boneIndex].Position, bounds.Location,
                color, animationPlayer.BoneTransformations[boneIndex].Rotation, bounds.Origin, scale, SpriteEffects.None, 0f);
        }

        /// <summary>Draws what status effects put on the body, such as strands of ant goo.</summary>
        public virtual void DrawSpriteEffects(SpriteBatch spriteBatch)
        {
            List<AntGooStrand> strands = LivingEntityStatusEffects._antGooStrands;
            if (strands.Count == 0)
                return;

            Texture2D pixel = Graphics.GetColorTexture(Color.White);
            Color gooColor = new Color(190, 230, 120);
            // Opens and closes its own batch with the camera transform, so it must be called while
            // no other batch is open.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (AntGooStrand strand in strands)
            {
                // A strand starts at an offset from the entity's center when it has no bone,
                // otherwise at that offset in the named bone's frame.
                Vector2 start = string.IsNullOrEmpty(strand.BoneAttachedName) ? CurGlobalCenter + strand.BoneAttachedOffset : GetGlobalBonePosition(strand.BoneAttachedName, strand.BoneAttachedOffset);
                Vector2 end = strand.WorldAttachedGlobal;
                // Drawn as the stretched fraction of the full span: from (0, 0) to (30, 40) at 0.5
                // stretched, the line is 25 pixels long.
                float length = Vector2.Distance(start, end) * strand._stretchedPercent;
                float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
                // A white pixel stretched to length by 2 * _scale; origin (0, 0.5) makes the line
                // start at the start point and centers its thickness on it.
                spriteBatch.Draw(pixel, start, null, gooColor * strand._alpha, angle, new Vector2(0f, 0.5f), new Vector2(length, 2f * strand._scale), SpriteEffects.None, 0f);
            }
            spriteBatch.End();
        }

        #endregion
    }
}
