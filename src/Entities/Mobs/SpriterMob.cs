/*
 * Animates a rigged mob with a Spriter animator, loaded once from a path given at construction;
 * the load starts from Update, CanUpdate or HandleCachedAnimations. Before loading, the latest
 * requested animation is cached and character maps are kept as labels, and HandleCachedAnimations
 * replays both. Actions choose persistent or once-played animations. The animator's finished and
 * event callbacks lead back to the persistent animation, switch hit boxes and fire particles. Part
 * positions are computed from the body's corner, so the animator is moved back there after each
 * draw, and attached entities and particles are repositioned from those positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Spriter;
using SignsOfLife.Utils;
using SpriterDotNet;
using SpriterDotNet.MonoGame.Sprites;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// A rigged mob animated with a Spriter animator instead of a Demina rig. The animator stands
    /// at the middle of the feet; its sprites are the hit boxes, and its bones and points give the
    /// positions attacks come from. Animations asked for before the animator is loaded are kept
    /// and played once it is.
    /// </summary>
    abstract class SpriterMob : RiggedMob
    {
        /// <summary>
        /// Null until ThreadedLoadAnimators succeeds. Most members check it and fall back while it
        /// is missing: the centre position, a zero rotation or caching the request.
        /// </summary>
        protected MonoGameDebugAnimator _animator;
        /// <summary>
        /// Extra animators placed at bones of the main one on each update and drawn after it, so
        /// they appear in front.
        /// </summary>
        protected List<AdditionalSpriterAnimator> _frontAdditionalAnimators = new List<AdditionalSpriterAnimator>();
        protected List<LivingEntity> _pissedList = new List<LivingEntity>();

        /// <summary>The animation the bestiary shows instead of the current one, when set.</summary>
        public string OverrideBestiaryAnimation;

        /// <summary>
        /// Milliseconds since the last PerformAction, advanced in Update.
        /// </summary>
        protected float _actionTime;
        protected float _actionDuration;

        private string _spriterPath;
        /// <summary>
        /// Set before the first load attempt, so a failing load is tried only once and the mob is
        /// then marked dead.
        /// </summary>
        private bool _animatorLoadStarted;
        /// <summary>
        /// A single slot for an animation asked for before the animator exists; a later request
        /// overwrites it.
        /// </summary>
        private string _cachedAnimation;
        /// <summary>
        /// Names of the applied character maps, in the order they were first applied.
        /// RebuildCharMaps replays this list onto the animator, so it is the record of which maps
        /// apply.
        /// </summary>
        private List<string> _charMapLabels = new List<string>();

        /// <summary>
        /// State of the current once-played animation, read by _animator_AnimationFinished when it
        /// ends. PlayPersistentAnimation and ContinuePersistentAnimation clear _onceAnimation, so a
        /// later persistent request cancels the return.
        /// </summary>
        private string _onceAnimation;
        private string _onceReturnAnimation;
        private bool _onceReturnTransition;
        private bool _oncePersistResult;

        /// <summary>
        /// The bone name each attached entity or particle follows. The same objects are also in the
        /// base lists, so the base update and detach still see them.
        /// </summary>
        private Dictionary<DynamicEntity, string> _spriterAttachedEntities = new Dictionary<DynamicEntity, string>();
        private Dictionary<CollisionParticle, string> _spriterAttachedParticles = new Dictionary<CollisionParticle, string>();

        public SpriterMob(string name, string spriterPath, int width, int height, float jumpHeight = 0f)
            : base(name, width, height, jumpHeight)
        {
            _spriterPath = spriterPath;
        }

        public MonoGameDebugAnimator GetAnimator()
        {
            return _animator;
        }

        #region Loading

        public override void LoadAnimatorIfNecessary()
        {
            // Returns at once after the first call, whether that load succeeded or failed.
            if (_animatorLoadStarted)
                return;
            _animatorLoadStarted = true;
            try
            {
                // The loader is called directly on this thread, with the path as its state
                // argument.
                ThreadedLoadAnimators(_spriterPath);
            }
            catch (Exception e)
            {
                // A creature whose animation cannot be read cannot be shown or hit; it is removed.
                Logger.WriteLine("Spriter animation not loaded: " + _spriterPath + " " + e.Message);
                IsDead = true;
            }
        }

        /// <summary>Loads the animator from the Spriter file, hooks its events and starts it.</summary>
        protected virtual void ThreadedLoadAnimators(object stateInfo)
        {
            // Both handlers are hooked before AnimatorLoaded, so an action started there already
            // gets finish and event callbacks.
            _animator = SpriterUtils.LoadSpriterAnimator((string)stateInfo);
            _animator.EventTriggered += _animator_EventTriggered;
            _animator.AnimationFinished += _animator_AnimationFinished;
            AnimatorLoaded();
        }

        protected virtual bool CheckAllAnimatorsLoaded()
        {
            // A subclass with more animators can extend this, so the mob counts as loaded only
            // once all of them exist.
            return _animator != null;
        }

        public override bool IsLoaded()
        {
            return CheckAllAnimatorsLoaded();
        }

        public override bool CanUpdate()
        {
            // Asking whether the mob can update is what starts the load, and updates are skipped
            // until the animator exists. CanDraw does not start a load.
            LoadAnimatorIfNecessary();
            return IsLoaded();
        }

        public override bool CanDraw()
        {
            return IsLoaded();
        }

        /// <summary>Runs once the animator is there. Subclasses start their first action.</summary>
        protected virtual void AnimatorLoaded()
        {
            PerformAction(LivingEntityAction.IDLE);
        }

        /// <summary>
        /// Loads the animator when needed and plays what was asked for before it was loaded,
        /// along with the character maps applied meanwhile.
        /// </summary>
        public void HandleCachedAnimations()
        {
            LoadAnimatorIfNecessary();
            if (!IsLoaded())
                return;

            // Maps applied before loading exist only as labels. A count mismatch between the
            // animator's map stack and _charMapLabels therefore triggers a full rebuild from the
            // labels.
            if (_animator.SpriteProvider.GetCurrentCharMaps().Count != _charMapLabels.Count)
            {
                RebuildCharMaps();
            }
            if (_cachedAnimation != null)
            {
                // The cached animation starts outright, without a transition.
                _animator.Play(_cachedAnimation);
                _cachedAnimation = null;
            }
        }

        /// <summary>Keeps an animation to be played by the next HandleCachedAnimations.</summary>
        public void CacheAnimationToPlay(string animationName)
        {
            _cachedAnimation = animationName;
        }

        #endregion

        #region Animations

        private void PlayOrCache(string animationName, float transitionTime)
        {
            // Without an animator the request is cached, and only the last one made before loading
            // survives.
            if (_animator == null)
            {
                _cachedAnimation = animationName;
                return;
            }
            // Flushes pending character maps and any cached animation first; the new request then
            // replaces whatever that started.
            HandleCachedAnimations();
            // With nothing playing yet, or a transition time of 0 or less, the animation starts
            // outright. Otherwise it blends in over transitionTime on the animator's millisecond
            // clock.
            if (_animator.CurrentAnimation == null || transitionTime <= 0f)
                _animator.Play(animationName);
            else
                _animator.Transition(animationName, transitionTime);
        }

        protected override void PlayPersistentAnimation(string animationName, float animationTransitionTime = 125f, float animationSpeedMultiplier = 1f)
        {
            // The persistent animation is remembered even before loading, so
            // ContinuePersistentAnimation can restore it later.
            _persistentAnimation = animationName;
            _persistentAnimationSpeedMultiplier = animationSpeedMultiplier;
            _persistentAnimationTransitionTime = animationTransitionTime;
            _onceAnimation = null;

            // Nothing is replayed when the animation is already current or being transitioned to,
            // so repeated calls on each tick do not restart it.
            if (_animator != null && _animator.CurrentAnimation != null && (_animator.CurrentAnimation.Name == animationName
                || (_animator.NextAnimation != null && _animator.NextAnimation.Name == animationName)))
                return;
            PlayOrCache(animationName, animationTransitionTime);
        }

        protected override void ContinuePersistentAnimation(float transitionSpeed)
        {
            if (_persistentAnimation == null)
                return;
            _onceAnimation = null;
            // Replays the persistent animation only when something else is current. Before
            // loading, the request is cached instead.
            if (_animator == null || _animator.CurrentAnimation == null || _animator.CurrentAnimation.Name != _persistentAnimation)
            {
                PlayOrCache(_persistentAnimation, transitionSpeed);
            }
        }

        /// <summary>
        /// Plays an animation once, then goes to returnAnimationName when one is given (which
        /// becomes the persistent animation), else back to the persistent animation.
        /// </summary>
        protected override void PlayAnimationOnce(string animationName, float transitionTime, float animationSpeedMultiplier = 1f, string returnAnimationName = null, bool doReturnTransition = true)
        {
            _onceAnimation = animationName;
            _onceReturnAnimation = returnAnimationName;
            _onceReturnTransition = doReturnTransition;
            // With no return animation, the persistent one resumes afterwards. With one, that
            // animation becomes the new persistent animation.
            _oncePersistResult = returnAnimationName == null;
            PlayOrCache(animationName, transitionTime);
        }

        /// <summary>
        /// Plays an animation once; with persistResult the persistent animation resumes after
        /// it, else the animation's last frame holds.
        /// </summary>
        protected void PlayAnimationOnce(string animationName, float transitionTime, float animationSpeedMultiplier, bool persistResult)
        {
            _onceAnimation = animationName;
            _onceReturnAnimation = null;
            _onceReturnTransition = true;
            _oncePersistResult = persistResult;
            PlayOrCache(animationName, transitionTime);
        }

        /// <summary>The end of a once-played animation leads back as PlayAnimationOnce set up.</summary>
        protected virtual void _animator_AnimationFinished(string animationName)
        {
            // Only the end of the animation recorded in _onceAnimation matters. It is cleared
            // before the return is played, so a new once-play started from here is not wiped.
            if (_onceAnimation == null || animationName != _onceAnimation)
                return;
            _onceAnimation = null;

            if (_onceReturnAnimation != null)
            {
                string returnAnimation = _onceReturnAnimation;
                _onceReturnAnimation = null;
                // The return transition takes _defaultTransitionTime times 1000, the scale this
                // class uses for the millisecond-driven animator, or 0 for an immediate switch.
                PlayPersistentAnimation(returnAnimation, _onceReturnTransition ? _defaultTransitionTime * 1000f : 0f, 1f);
            }
            else if (_oncePersistResult)
            {
                ContinuePersistentAnimation(_defaultTransitionTime * 1000f);
            }
        }

        /// <summary>
        /// Spriter events: hit boxes on and off, and "EVT|PFX|INST|depth|name" particle bursts
        /// from the point or sprite of that name.
        /// </summary>
        protected virtual void _animator_EventTriggered(string eventName)
        {
            // Hit boxes are on only between the enableCollisions and disableCollisions events, and
            // the movement, idle and death actions switch them off again.
            if (eventName == "enableCollisions")
            {
                _collisionsEnabled = true;
            }
            else if (eventName == "disableCollisions")
            {
                _collisionsEnabled = false;
            }
            else if (eventName.StartsWith("EVT|PFX|INST|"))
            {
                // For "EVT|PFX|INST|depth|name" the split gives five parts. parts[3] picks the
                // lighting depth, and parts[4] names both the effect under ParticleEffects/ and
                // the point or sprite it comes from. Shorter events are ignored.
                string[] parts = eventName.Split('|');
                if (parts.Length >= 5)
                {
                    string effectName = parts[4];
                    Vector2 position = GetSpriterGlobalBonePosition(effectName);
                    // A zero position is read as not found and replaced by the body's centre.
                    if (position == Vector2.Zero)
                        position = CurGlobalCenter;
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/" + effectName, position, PFXStringToLightingDepth(parts[3]), 0f, null, null, null);
                }
            }
        }

        public override void UpdateAnimations(GameTime gameTime)
        {
            if (_animator == null)
                return;
            // The animator is placed at the body's corner (X, Y) before updating, so positions
            // read during the update and its events are world positions. DrawInWorld moves it to
            // the display position only while drawing.
            PlaceAnimator(new Vector2(X, Y));
            _animator.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            // Additional animators are placed after the main animator has advanced, so they follow
            // its new frame.
            foreach (AdditionalSpriterAnimator additional in _frontAdditionalAnimators)
            {
                PlaceAdditionalAnimator(additional);
                additional.Animator.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            }
        }

        /// <summary>Puts the animator at the middle of the feet of a body whose corner is pos.</summary>
        private void PlaceAnimator(Vector2 pos)
        {
            // Anchors at the bottom middle plus the animation offsets: with X 100, Y 200, a 64 by
            // 96 box and zero offsets, the animator sits at (132, 296). A mirrored rig gets x
            // scale -1.
            _animator.Position = new Vector2(pos.X + Width / 2 + _animationOffsetX, pos.Y + Height + _animationOffsetY);
            _animator.Scale = new Vector2(IsRigMirrored() ? -1f : 1f, 1f);
            _animator.Rotation = _rotation;
        }

        private void PlaceAdditionalAnimator(AdditionalSpriterAnimator additional)
        {
            additional.Animator.Position = GetSpriterGlobalBonePosition(additional.AttachedToBoneName);
            // An additional animator either copies the mob's mirroring or keeps its own flip
            // setting.
            bool flipped = additional.MatchParentFlip ? IsRigMirrored() : additional.IsFlipped;
            additional.Animator.Scale = new Vector2(flipped ? -1f : 1f, 1f);
        }

        #endregion

        #region Character maps

        public virtual void ApplyCharMap(string charMapName)
        {
            // Labels are recorded even before loading and never duplicated, so a later rebuild
            // applies each map once.
            if (!_charMapLabels.Contains(charMapName))
            {
                _charMapLabels.Add(charMapName);
            }
            // With an animator, the map is pushed now and CharMapApplied runs. A name the entity
            // lacks stays as a label but has no effect.
            if (_animator != null)
            {
                SpriterCharacterMap charMap = FindCharMap(charMapName);
                if (charMap != null)
                {
                    _animator.SpriteProvider.PushCharMap(charMap);
                    CharMapApplied(charMapName, charMap);
                }
            }
        }

        public void RemoveCharMap(string charMapName)
        {
            // Rebuilds only if the label was present. Maps come off the animator only by popping,
            // so the whole stack is cleared and re-pushed from the remaining labels.
            if (_charMapLabels.Remove(charMapName))
            {
                RebuildCharMaps();
            }
        }

        public void ClearCharmap()
        {
            _charMapLabels.Clear();
            RebuildCharMaps();
        }

        private void RebuildCharMaps()
        {
            if (_animator == null)
                return;
            // Empties the animator's stack, then pushes the labels in order. A later label lies on
            // top of earlier ones, and CharMapApplied runs again for each map found.
            while (_animator.SpriteProvider.GetCurrentCharMaps().Count > 0)
            {
                _animator.SpriteProvider.PopCharMap();
            }
            foreach (string label in _charMapLabels)
            {
                SpriterCharacterMap charMap = FindCharMap(label);
                if (charMap != null)
                {
                    _animator.SpriteProvider.PushCharMap(charMap);
                    CharMapApplied(label, charMap);
                }
            }
        }

        private SpriterCharacterMap FindCharMap(string charMapName)
        {
            // Returns the first map of that name in the loaded entity, or null. It needs the
            // animator, which both callers check first.
            foreach (SpriterCharacterMap charMap in _animator.Entity.CharacterMaps)
            {
                if (charMap.Name == charMapName)
                    return charMap;
            }
            return null;
        }

        /// <summary>Hook run after a character map took effect.</summary>
        public virtual void CharMapApplied(string charMapLabel, SpriterCharacterMap charMap)
        {
        }

        #endregion

        #region Bones

        public Vector2 GetSpriterGlobalBonePosition(string boneName)
        {
            return GetSpriterGlobalBonePosition(boneName, Vector2.Zero);
        }

        /// <summary>
        /// The world position of a sprite or point of the current frame, plus an offset turned
        /// with it; the body's centre when the frame has none.
        /// </summary>
        public Vector2 GetSpriterGlobalBonePosition(string boneName, Vector2 offset)
        {
            if (_animator == null)
                return CurGlobalCenter;
            // Uses the same anchor as PlaceAnimator but always from the body's corner, so results
            // are world positions even if the animator was last moved for drawing.
            Vector2 anchor = new Vector2(X + Width / 2 + _animationOffsetX, Y + Height + _animationOffsetY);
            Vector2 position = SpriterUtils.GetSpriterGlobalBonePosition(_animator, boneName, anchor);
            // A zero result counts as missing only when the name is neither a bone nor a point, so
            // a real part at the origin is still returned.
            if (position == Vector2.Zero && SpriterUtils.GetSpriterBoneDataByName(_animator, boneName) == null && !_animator.FrameData.PointData.ContainsKey(boneName))
                return CurGlobalCenter;
            if (offset != Vector2.Zero)
            {
                // The offset is mirrored with the rig and then turned by the part's rotation. On a
                // mirrored rig, offset (10, 0) becomes (-10, 0) before rotating.
                float rotation = GetSpriterGlobalBoneRotation(boneName);
                if (IsRigMirrored())
                    offset.X = -offset.X;
                position += GeomUtils.rotatePoint(offset, Vector2.Zero, rotation);
            }
            return position;
        }

        public override Vector2 GetGlobalBonePosition(string boneName, Vector2 textureOffsetPosition)
        {
            // Base-class callers get the Spriter part position, with the texture offset used as
            // the turned offset.
            return GetSpriterGlobalBonePosition(boneName, textureOffsetPosition);
        }

        public float GetSpriterGlobalBoneRotation(string boneName)
        {
            if (_animator == null)
                return 0f;
            SpriterObject info;
            // Sprites are looked up before points, and a name that is neither gives rotation 0.
            SpriterBoneData data = SpriterUtils.GetSpriterBoneDataByName(_animator, boneName);
            if (data != null)
                info = data.SpriterObject;
            else if (!_animator.FrameData.PointData.TryGetValue(boneName, out info))
                return 0f;
            float x, y, rotation;
            _animator.GetPositionAndRotation(info, out x, out y, out rotation);
            return rotation;
        }

        /// <summary>The front-most visible sprite of the frame whose box holds the point.</summary>
        public SpriterBoneData GetSpriterBoneDataAtPoint(Vector2 point)
        {
            if (_animator == null || _animator.FrameData == null)
                return null;
            // Re-anchors at the body's corner first, since the body may have moved since the
            // animator was last placed.
            PlaceAnimator(new Vector2(X, Y));
            List<SpriterObject> sprites = _animator.FrameData.SpriteData;
            // Walks the frame's sprites from last to first, so the sprite listed last wins where
            // boxes overlap. Unnamed and hidden sprites, and those in _ignoreCollisionBoneNames,
            // are skipped, and the point is truncated to whole pixels.
            for (int i = sprites.Count - 1; i >= 0; i--)
            {
                SpriterObject info = sprites[i];
                if (info.BoneName == null || _animator.IsHidden(info) || _ignoreCollisionBoneNames.Contains(info.BoneName))
                    continue;
                Rectangle bounds = SpriterUtils.GetGlobalBoneBoundingRect(_animator, info.BoneName);
                if (bounds.Contains((int)point.X, (int)point.Y))
                {
                    return new SpriterBoneData(info.BoneName, info, _animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite);
                }
            }
            return null;
        }

        public string GetSpriterBoneNameAtPoint(Vector2 point)
        {
            SpriterBoneData data = GetSpriterBoneDataAtPoint(point);
            return data != null ? data.BoneName : null;
        }

        public bool SpriterIsAtPoint(Vector2 point)
        {
            return GetSpriterBoneDataAtPoint(point) != null;
        }

        public override bool IsAtPointSemiOptimized(Vector2 point)
        {
            // The cheap rough-radius test runs first and skips the per-sprite box search for far
            // points.
            return IsWithinRoughBoundingRadius(point) && SpriterIsAtPoint(point);
        }

        public override Bone GetBoneAtPoint(Vector2 globalPosition)
        {
            // There are no Demina bones here; hit lookups go through GetSpriterBoneDataAtPoint
            // instead.
            return null;
        }

        #endregion

        #region Attachments

        public void AttachDynamicEntityToSpriterBone(DynamicEntity dynamicEntity, SpriterBoneData boneData)
        {
            // A null bone leaves the entity unattached.
            if (boneData == null)
                return;
            float boneRotation = GetSpriterGlobalBoneRotation(boneData.BoneName);
            Vector2 offset = new Vector2(dynamicEntity.X, dynamicEntity.Y) - GetSpriterGlobalBonePosition(boneData.BoneName);
            // Stores the entity's offset in the bone's own frame by subtracting the bone position
            // and undoing its rotation, along with the angle difference. A bone at (100, 100) with
            // rotation 0 and an entity at (110, 100) give offset (10, 0).
            dynamicEntity._diffPos = GeomUtils.rotatePoint(offset, Vector2.Zero, -boneRotation);
            dynamicEntity._diffAngle = dynamicEntity._rotation - boneRotation;
            // The entity is registered in the base list as well as by bone name, so the base
            // update and detach handle it too.
            dynamicEntity._attachedToDynamicEntity = this;
            _spriterAttachedEntities[dynamicEntity] = boneData.BoneName;
            _attachedDynamicEntities.Add(dynamicEntity);
        }

        public void SpriterAttachParticleToBone(CollisionParticle collisionParticle, SpriterBoneData boneData)
        {
            if (boneData == null)
                return;
            float boneRotation = GetSpriterGlobalBoneRotation(boneData.BoneName);
            Vector2 offset = new Vector2(collisionParticle.X, collisionParticle.Y) - GetSpriterGlobalBonePosition(boneData.BoneName);
            // Particles keep only a turned offset; they have no stored angle.
            collisionParticle._attachOffset = GeomUtils.rotatePoint(offset, Vector2.Zero, -boneRotation);
            _spriterAttachedParticles[collisionParticle] = boneData.BoneName;
            _attachedParticles.Add(collisionParticle);
        }

        public override void UpdateAttachedDynamicEntities()
        {
            base.UpdateAttachedDynamicEntities();
            // Runs after the base placement, so the bone-based position and rotation overwrite it.
            // Each entity returns to its stored offset, turned by the bone's current rotation.
            foreach (KeyValuePair<DynamicEntity, string> attached in _spriterAttachedEntities)
            {
                float boneRotation = GetSpriterGlobalBoneRotation(attached.Value);
                Vector2 pos = GetSpriterGlobalBonePosition(attached.Value) + GeomUtils.rotatePoint(attached.Key._diffPos, Vector2.Zero, boneRotation);
                attached.Key.X = pos.X;
                attached.Key.Y = pos.Y;
                attached.Key._rotation = boneRotation + attached.Key._diffAngle;
                attached.Key._displayRot = attached.Key._rotation;
            }
        }

        public override void UpdateAttachedParticlePositions()
        {
            base.UpdateAttachedParticlePositions();
            // Dead particles are detached first. The ToList copy is needed because DetachParticle
            // removes entries from the dictionary being enumerated.
            foreach (CollisionParticle dead in _spriterAttachedParticles.Keys.Where(p => p.IsDead).ToList())
            {
                DetachParticle(dead);
            }
            foreach (KeyValuePair<CollisionParticle, string> attached in _spriterAttachedParticles)
            {
                float boneRotation = GetSpriterGlobalBoneRotation(attached.Value);
                Vector2 pos = GetSpriterGlobalBonePosition(attached.Value) + GeomUtils.rotatePoint(attached.Key._attachOffset, Vector2.Zero, boneRotation);
                attached.Key.X = pos.X;
                attached.Key.Y = pos.Y;
            }
        }

        public override void DetachDynamicEntity(DynamicEntity dynamicEntity)
        {
            base.DetachDynamicEntity(dynamicEntity);
            // Dropping the entry from the bone dictionary stops the update loop from moving a
            // detached entity.
            _spriterAttachedEntities.Remove(dynamicEntity);
        }

        public override void DetachParticle(CollisionParticle collisionParticle)
        {
            base.DetachParticle(collisionParticle);
            _spriterAttachedParticles.Remove(collisionParticle);
        }

        #endregion

        #region Actions and update

        public override void PerformAction(LivingEntityAction livingEntityAction, int minDurationMS, int maxDurationMS)
        {
            base.PerformAction(livingEntityAction, minDurationMS, maxDurationMS);
            // Resets the action clock. _actionDuration is read after base.PerformAction, so it
            // holds fm as that call left it.
            _actionTime = 0f;
            _actionDuration = fm;
        }

        /// <summary>Movement, idling and death with the Spriter animations of those names.</summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.WALK_LEFT:
                case LivingEntityAction.WALK_RIGHT:
                case LivingEntityAction.RUN_LEFT:
                case LivingEntityAction.RUN_RIGHT:
                {
                    bool right = livingEntityAction == LivingEntityAction.WALK_RIGHT || livingEntityAction == LivingEntityAction.RUN_RIGHT;
                    bool run = livingEntityAction == LivingEntityAction.RUN_LEFT || livingEntityAction == LivingEntityAction.RUN_RIGHT;
                    // Hit boxes are switched off while moving, idling or dying; only the
                    // enableCollisions event turns them on.
                    CollisionsEnabled = false;
                    Direction = right ? 1 : -1;
                    // The rig is flipped exactly when the mob faces right. Run actions set the
                    // speed to fo and walk actions to fp.
                    IsFlipped = right;
                    isMoving = true;
                    _speed = run ? fo : fp;
                    // Walking or running becomes the persistent animation, so a finished
                    // once-played animation returns to it.
                    PlayPersistentAnimation(run ? "run" : "walk", _defaultTransitionTime * 1000f, 1f);
                    break;
                }
                case LivingEntityAction.IDLE:
                case LivingEntityAction.IDLE_LEFT:
                case LivingEntityAction.IDLE_RIGHT:
                case LivingEntityAction.STUN:
                    CollisionsEnabled = false;
                    isMoving = false;
                    // Plain IDLE and STUN keep the current facing; only the sided idles turn the
                    // mob.
                    if (livingEntityAction == LivingEntityAction.IDLE_LEFT)
                    {
                        Direction = -1;
                        IsFlipped = false;
                    }
                    else if (livingEntityAction == LivingEntityAction.IDLE_RIGHT)
                    {
                        Direction = 1;
                        IsFlipped = true;
                    }
                    PlayPersistentAnimation("idle", _defaultTransitionTime * 1000f, 1f);
                    break;
                case LivingEntityAction.DIE:
                    CollisionsEnabled = false;
                    // Death starts the corpse timer at CORPSE_STAY_TIME and zeroes health. It
                    // makes "die" persistent, so a once-played animation that finishes resumes
                    // "die" rather than idle.
                    Dying = true;
                    _dieTimeRemaining = CORPSE_STAY_TIME;
                    Health = 0;
                    isMoving = false;
                    PlayPersistentAnimation("die", _defaultTransitionTime * 1000f, 1f);
                    PlayDeathEffects();
                    break;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            LoadAnimatorIfNecessary();
            // The action clock advances before the base update, so logic run inside it sees the
            // time including this frame.
            _actionTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            base.Update(gameTime, map);
        }

        protected void ShakeScreen(float magnitude, float duration)
        {
            // Screen shakes from these mobs pass a fixed 2000 as the third argument.
            ShakeScreen(magnitude, duration, 2000f);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Nothing is drawn before loading or once the mob is dead, which includes a mob whose
            // animator failed to load.
            if (_animator == null || IsDead)
                return;
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;

            // Draws in its own sprite batch with the camera transform.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            // Drawn at the display position plus the map's loop offset for this mob.
            PlaceAnimator(new Vector2(offsetX + DisplayPos.X, DisplayPos.Y));
            _animator.Color = _drawColor;
            _animator.Draw(spriteBatch);
            foreach (AdditionalSpriterAnimator additional in _frontAdditionalAnimators)
            {
                PlaceAdditionalAnimator(additional);
                // Additional animators are placed from world bone positions, then shifted by the
                // same display-minus-world difference as the main animator.
                additional.Animator.Position += new Vector2(offsetX + DisplayPos.X - X, DisplayPos.Y - Y);
                additional.Animator.Draw(spriteBatch);
            }
            spriteBatch.End();
            // Re-anchors at the world corner afterwards, so bone and hit lookups between draws
            // stay in world positions.
            PlaceAnimator(new Vector2(X, Y));
        }

        #endregion
    }
}
