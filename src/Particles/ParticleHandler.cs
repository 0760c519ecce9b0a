using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using LibNoise;
using log4net;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Particles
{
	class ParticleHandler
	{
		private static ParticleEffectManager _effectManager;
		private static ParticleEffectManager _effectManagerUnderScreen;
		private static ParticleEffectManager _effectManagerUnder;
		private static ParticleEffectManager _effectManagerUnderCreatures;
		private static ParticleEffectManager _effectManagerScreen;
		private static SGParticleRenderer _particleRenderer;

		//populate these lists to make spitter fx sick
		private static List<ParticleEffect> _spitterPatches = new List<ParticleEffect>();
		/// <summary>
		/// This starts at -1 so the first GetSpitterPatch call moves to index 0.
		/// </summary>
		private static int _spitterPatchCount = -1;

		private static Dictionary<string, ParticleEffectCache> _particleEffectCacheDict = new Dictionary<string, ParticleEffectCache>();
		private static Dictionary<string, ParticleEffectCache> _particleEffectScreenCacheDict = new Dictionary<string, ParticleEffectCache>();

		private static int _nextParticleID = 0;

		//these 2 values are used only for ManagedAddParticle Methods, where we are auto looping through particle effect cache
		private static float _curCleanupTime = 0f;
		private static float _maxCleanupTime = 5000f;//5 seconds

		private static Dictionary<string, List<SpriterFX>> _spriterFXPoolByPath = new Dictionary<string, List<SpriterFX>>();
		private static List<SpriterFX> _activeSpriterFX = new List<SpriterFX>();

		//These are the new managed data structures for
		//managed particle effects, the managed methods are how the handler will handle it all for you
		//just specify a unique ID and a particular location to trigger and call the right methods
		//Please don't use these alone or expect them to do stuff, just let the methods handle it
		private static Dictionary<int, TimedParticleEffect> _managedIDToTimedParticleEffectDict = new Dictionary<int, TimedParticleEffect>();
		//on map rebuild, dump the whole queue
		private static List<TimedParticleEffect> _queuedParticleEffects = new List<TimedParticleEffect>();

		//These 2 dicts are for the persistent particle effects that dont get added into cache, 
		//I need emitterIndex -> rotation, as each emitter needs to be rotated 
		//I need emitterIndex -> direction for the ConeEmitter, rotated also
		//when triggered
		private static Dictionary<string, float> _particleEmitterToOriginalRotation = new Dictionary<string, float>();
		private static Dictionary<string, float> _particleEmitterToOriginalDirection = new Dictionary<string, float>();
		private static Dictionary<string, Vector2> _particleEmitterToOriginalOffset = new Dictionary<string, Vector2>();

		public static void Initialize(GraphicsDeviceManager graphics, ContentManager content)
		{
			_particleRenderer = new SGParticleRenderer(graphics);
			_particleRenderer.LoadContent(content);
			_effectManager = new ParticleEffectManager(_particleRenderer);
			_effectManagerUnderScreen = new ParticleEffectManager(_particleRenderer);
			_effectManagerUnder = new ParticleEffectManager(_particleRenderer);
			_effectManagerUnderCreatures = new ParticleEffectManager(_particleRenderer);
			_effectManagerScreen = new ParticleEffectManager(_particleRenderer);
		}

		public static ParticleEffectManager EffectManager
		{
			get { return ParticleHandler._effectManager; }
			set { ParticleHandler._effectManager = value; }
		}

		public static ParticleEffectManager EffectManagerUnder
		{
			get { return ParticleHandler._effectManagerUnder; }
			set { ParticleHandler._effectManagerUnder = value; }
		}

		public static ParticleEffectManager EffectManagerUnderCreatures
		{
			get { return ParticleHandler._effectManagerUnderCreatures; }
			set { ParticleHandler._effectManagerUnderCreatures = value; }
		}

		public static ParticleEffectManager EffectManagerScreen
		{
			get { return ParticleHandler._effectManagerScreen; }
			set { ParticleHandler._effectManagerScreen = value; }
		}

		/// <summary>
		/// Pooled animations are kept per ID string. One whose progress has reached 1 is finished
		/// and gets restarted for the new target, and a new instance is made only when every pooled
		/// one is still playing.
		/// </summary>
		public static SpriterFX PlaySpriterFX(Map map, string uniqueIDString, DynamicEntity target) {
			List<SpriterFX> spriterFXInstances = null;

			if (_spriterFXPoolByPath.TryGetValue(uniqueIDString, out spriterFXInstances)) {
				foreach (var fx in spriterFXInstances) {
					if (fx.Animator.Progress >= 1f) {
						fx.Play();
						fx.Target = target;
						fx.InitializeCharMaps();

						// A finished animation may still be in the active list if Update has not
						// yet removed it, so this check keeps it from being added twice.
						if (!_activeSpriterFX.Contains(fx)) {
							_activeSpriterFX.Add(fx);
						}
						return fx;
					}
				}

				var spatialFX = Config.GetNewSpriterFX(uniqueIDString);
				spatialFX.Play();
				spatialFX.Target = target;
				spatialFX.InitializeCharMaps();
				spriterFXInstances.Add(spatialFX);
				_activeSpriterFX.Add(spatialFX);

				return spatialFX;
			} else {
				var newList = new List<SpriterFX>();
				var spatialFX = Config.GetNewSpriterFX(uniqueIDString);
				spatialFX.Play();
				spatialFX.Target = target;
				spatialFX.InitializeCharMaps();
				newList.Add(spatialFX);
				_activeSpriterFX.Add(spatialFX);
				_spriterFXPoolByPath.Add(uniqueIDString, newList);

				return spatialFX;
			}
		}

		//return the next block of particle ids
		public static int[] ReserveNextParticleIDs(int numReserved) {
			var retIDArr = new int[numReserved];
			for (int i = 0; i < numReserved; i++) {
				_nextParticleID++;

				retIDArr[i] = _nextParticleID;
			}

			return retIDArr;
		}

		//return strictly positive int, these must not be negative
		//as there are some notations that assume a non managed particle has an ID
		//that is strictly positive, always add 1, default to 0 for negative cases
		public static int GetNextParticleID() {
			// The counter is pre-incremented from 0, so the first ID is 1 and IDs stay positive
			// until int overflow.
			_nextParticleID++;
			return _nextParticleID;
		}

		public static void Update(GameTime gameTime)
		{
			_effectManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds, true);
			_effectManagerUnderScreen.Update((float)gameTime.ElapsedGameTime.TotalSeconds, true);
			_effectManagerUnder.Update((float)gameTime.ElapsedGameTime.TotalSeconds, true);
			_effectManagerUnderCreatures.Update((float)gameTime.ElapsedGameTime.TotalSeconds, true);
			_effectManagerScreen.Update((float)gameTime.ElapsedGameTime.TotalSeconds, true);

			// The cleanup timer counts in milliseconds, while the particle managers are updated
			// with the elapsed time in seconds.
			_curCleanupTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			if (_curCleanupTime >= _maxCleanupTime) {
				_curCleanupTime = 0f;
				ManagedCleanup();
			}

			int numActivePool = _activeSpriterFX.Count;
			// The list is walked backwards so that RemoveAt does not skip the next element.
			for (int i = numActivePool - 1; i >= 0; i--) {
				SpriterFX curSpriter = _activeSpriterFX[i];
				// Each animation is centered on its target every frame, so the target must not be
				// null while it plays.
				curSpriter.Animator.Position = new Vector2(curSpriter.Target.X + curSpriter.Target.Width / 2, curSpriter.Target.Y + curSpriter.Target.Height / 2);
				curSpriter.Animator.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
				if (curSpriter.Animator.Progress >= 1f) {
					_activeSpriterFX.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// This clears the effects, caches and the managed-ID map but keeps the queue, the stored
		/// original rotations and the ID counter.
		/// </summary>
		public static void CleanUp()
		{
			_managedIDToTimedParticleEffectDict.Clear();
			_effectManager.Clear();
			_effectManagerUnder.Clear();
			_effectManagerUnderCreatures.Clear();
			_effectManagerScreen.Clear();
			_effectManagerUnderScreen.Clear();
			_particleEffectCacheDict.Clear();
			_particleEffectScreenCacheDict.Clear();
			_spriterFXPoolByPath.Clear();
			_activeSpriterFX.Clear();
		}

		public static void DrawUnderScreen() {
			for (int i = 0; i < _effectManagerUnderScreen.Count; i++) {
				var thisCam = SpaceGame.GetCamera();
				Matrix transformMatrix = thisCam.get_transformation();
				for (int j = 0; j < _effectManagerUnderScreen[i].Count; j++) {
					_effectManagerUnderScreen.Renderer.RenderEmitter(_effectManagerUnderScreen[i][j], ref transformMatrix);
				}
			}
		}

		public static void DrawUnder()
		{
			for (int i = 0; i < _effectManagerUnder.Count; i++)
			{
				var thisCam = SpaceGame.GetCamera();
				Matrix transformMatrix = thisCam.get_transformation();
				for (int j = 0; j < _effectManagerUnder[i].Count; j++)
				{
					_effectManagerUnder.Renderer.RenderEmitter(_effectManagerUnder[i][j], ref transformMatrix);
				}
			}
		}

		public static void DrawUnderCreatures()
		{
			for (int i = 0; i < _effectManagerUnderCreatures.Count; i++)
			{
				var thisCam = SpaceGame.GetCamera();
				Matrix transformMatrix = thisCam.get_transformation();
				for (int j = 0; j < _effectManagerUnderCreatures[i].Count; j++)
				{
					_effectManagerUnderCreatures.Renderer.RenderEmitter(_effectManagerUnderCreatures[i][j], ref transformMatrix);
				}
			}
		}

		public static void Draw(SpriteBatch spriteBatch)
		{
			int numActivePool = _activeSpriterFX.Count;
			if (numActivePool > 0) {
				// The animated effects are drawn in their own batch, so Draw must be called
				// outside any open Begin/End pair.
				spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
				foreach (var spriterFX in _activeSpriterFX) {
					spriterFX.Animator.Draw(spriteBatch);
				}
				spriteBatch.End();
			}

			for (int i = 0; i < _effectManager.Count; i++)
			{
				for (int j = 0; j < _effectManager[i].Count; j++)
				{
					var thisCam = SpaceGame.GetCamera();
					Matrix transformMatrix = thisCam.get_transformation();
					_effectManager.Renderer.RenderEmitter(_effectManager[i][j], ref transformMatrix);
				}
			}
		}

        public static void DrawScreen(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < _effectManagerScreen.Count; i++)
            {
                var thisCam = Matrix.Identity;
                Matrix transformMatrix = thisCam;
                for (int j = 0; j < _effectManagerScreen[i].Count; j++)
                {
                    // Screen effects are drawn with the identity matrix, so their positions are in
                    // screen space and not moved by the camera.
                    SGParticleRenderer.RenderEmitterScreen(spriteBatch, _effectManagerScreen[i][j], ref transformMatrix);
                }
            }
        }

		public static void AddEffect(ParticleEffect effect)
		{
			if (effect != null)
			{
				//load the texture of all emitter
				foreach (Emitter emitter in effect)
				{
                    emitter.ParticleTexture = ContentHandler.GetTexture("ParticleEffects/particles/" + emitter.ParticleTextureAssetName);
				}

				//initialize the particle system
				effect.Initialise();

				_effectManager.Add(effect);
			}
		}

        public static void AddEffectUnderScreen(ParticleEffect effect)
        {
            if (effect != null)
            {
                //load the texture of all emitter
                foreach (Emitter emitter in effect)
                {
                    emitter.ParticleTexture = ContentHandler.GetTexture("ParticleEffects/particles/" + emitter.ParticleTextureAssetName);
                }

                effect.Initialise();
                _effectManagerUnderScreen.Add(effect);
            }
        }

		public static void AddEffectUnder(ParticleEffect effect)
		{
			if (effect != null)
			{
				//load the texture of all emitter
				foreach (Emitter emitter in effect)
				{
                    emitter.ParticleTexture = ContentHandler.GetTexture("ParticleEffects/particles/" + emitter.ParticleTextureAssetName);
				}

				effect.Initialise();
				_effectManagerUnder.Add(effect);
			}
		}

		public static void AddEffectScreen(ParticleEffect effect)
		{
			if (effect != null)
			{
				//load the texture of all emitter
				foreach (Emitter emitter in effect)
				{
                    emitter.ParticleTexture = ContentHandler.GetTexture("ParticleEffects/particles/" + emitter.ParticleTextureAssetName);
				}

				//initialize the particle system
				effect.Initialise();

				_effectManagerScreen.Add(effect);
			}
		}

		public static void RemoveEffect(ParticleEffect effect) {
			_effectManager.Remove(effect);
		}

        /// <summary>
        /// This removes from the under-screen manager, not the under-lighting manager.
        /// </summary>
        public static void RemoveEffectUnder(ParticleEffect effect) {
            _effectManagerUnderScreen.Remove(effect);
        }

		public static void CacheParticleEffect(string path, int numCached) {
			var fxCache = new ParticleEffectCache();
			for (int i = 0; i < numCached; i++) {
				var curFx = ContentHandler.getParticleEffect(path);
				fxCache.AddParticleEffect(curFx);
				AddEffect(curFx);
			}
			// Dictionary.Add throws if this path is already cached, so each path can be cached
			// only once.
			_particleEffectCacheDict.Add(path, fxCache);
		}

		public static void CacheParticleEffect(ParticleEffect particleEffect, string particleEffectPath, int numCached) {
			var fxCache = new ParticleEffectCache();
			fxCache.AddParticleEffect(particleEffect);
			AddEffect(particleEffect);

			// The count starts at 1 because the given effect itself is the first of numCached
			// instances.
			for (int j = 1; j < numCached; j++) {
				var curCopy = particleEffect.DeepCopy();
				fxCache.AddParticleEffect(curCopy);
				AddEffect(curCopy);
			}

			_particleEffectCacheDict.Add(particleEffectPath, fxCache);
		}

        public static void CacheParticleEffectUnderScreen(string path, int numCached) {
            var fxCache = new ParticleEffectCache();
            for (int i = 0; i < numCached; i++) {
                var curFx = ContentHandler.getParticleEffect(path);
                fxCache.AddParticleEffect(curFx);
                AddEffectUnderScreen(curFx);
            }
            // Under-screen caches share the main cache dictionary, so a path cannot be cached at
            // two depths at once.
            _particleEffectCacheDict.Add(path, fxCache);
        }

        public static void CacheParticleEffectUnderScreen(ParticleEffect particleEffect, string path, int numCached)
        {
            var fxCache = new ParticleEffectCache();
            fxCache.AddParticleEffect(particleEffect);
            AddEffectUnderScreen(particleEffect);

            for (int j = 1; j < numCached; j++) {
                var curCopy = particleEffect.DeepCopy();
                fxCache.AddParticleEffect(curCopy);
                AddEffectUnderScreen(curCopy);
            }

            _particleEffectCacheDict.Add(path, fxCache);
        }

		public static void CacheParticleEffectUnder(string path, int numCached) {
			var fxCache = new ParticleEffectCache();
			for (int i = 0; i < numCached; i++) {
				var curFx = ContentHandler.getParticleEffect(path);
				fxCache.AddParticleEffect(curFx);
				AddEffectUnder(curFx);
			}
			_particleEffectCacheDict.Add(path, fxCache);
		}

		public static void CacheParticleEffectUnder(ParticleEffect particleEffect, string path, int numCached)
		{
			var fxCache = new ParticleEffectCache();
			fxCache.AddParticleEffect(particleEffect);
			AddEffectUnder(particleEffect);

			for (int j = 1; j < numCached; j++) {
				var curCopy = particleEffect.DeepCopy();
				fxCache.AddParticleEffect(curCopy);
				AddEffectUnder(curCopy);
			}

			_particleEffectCacheDict.Add(path, fxCache);
		}

		public static void CacheParticleEffectScreen(string path, int numCached) {
			var fxCache = new ParticleEffectCache();
			for (int i = 0; i < numCached; i++) {
				var curFx = ContentHandler.getParticleEffect(path);
				fxCache.AddParticleEffect(curFx);
				AddEffectScreen(curFx);
			}
			// Screen effects have a separate dictionary and are reached only through
			// GetNextCachedParticleEffectScreenInstance.
			_particleEffectScreenCacheDict.Add(path, fxCache);
		}

		//This assumes you have already cached (not automanaged)
		public static ParticleEffect GetNextCachedParticleEffectInstance(string path) {
			if (_particleEffectCacheDict.ContainsKey(path)) {
				return _particleEffectCacheDict[path].GetNextCachedParticleEffectInstance();
			}

			return null;
		}

		public static int GetNumCachedInstances(string path) {
			if (_particleEffectCacheDict.ContainsKey(path)) {
				return _particleEffectCacheDict[path].GetNumInstances();
			}

			return 0;
		}

		public static ParticleEffect GetNextCachedParticleEffectScreenInstance(string path) {
			if (_particleEffectScreenCacheDict.ContainsKey(path)) {
				return _particleEffectScreenCacheDict[path].GetNextCachedParticleEffectInstance();
			}

			return null;
		}

		public static ParticleEffect GetSpitterPatch() {
			_spitterPatchCount++;
			// The index wraps to 0 at the end of the list. With an empty list, reading index 0
			// throws.
			if (_spitterPatchCount >= _spitterPatches.Count) {
				_spitterPatchCount = 0;
			}

			return _spitterPatches[_spitterPatchCount];
		}

		//does what the name says, use managedPersistentAddParticle if you need it at another position persistently
		//you should also use rotation here
		//the rotation logic works as long as the emitter is a conical emitter only, **********
		//If you want to have the effect last for a certain amount of time for various reasons then
		//a) increase emitter timeout or b) set AlwaysLive="true" (recommended) 
		public static void TriggerManagedOnce(string particleEffectPath, Vector2 position, ParticleDepth particleDepth = ParticleDepth.OVER_LIGHTING, 
            float rotationRad = 0f, ParticleEffect pEffect = null, string overrideParticleDirectory = null, ZipArchive zipArchive = null)
        {
			TimedParticleEffect tPfx = null;
			tPfx = ManagedAddParticle(particleEffectPath, particleDepth, pEffect, overrideParticleDirectory, zipArchive);
            // A null result means the effect could not be loaded, and nothing is triggered.
            if (tPfx == null) {
                return;
            }
            tPfx.RefreshTimer();

			//Rotate particle effect if needed
			if (rotationRad != 0f) {
				int numParticleEmitters = tPfx._particleEffect.Count;
				for (int i = 0; i < numParticleEmitters; i++)
				{
					Emitter curEmitter = tPfx._particleEffect[i];
					float origDirection = tPfx.OrigDirection;
					float origReleaseRotation = tPfx.OrigReleaseRotation;
					Vector2 origTriggerOffset = tPfx.OrigTriggerOffset;
					if (curEmitter is ConeEmitter) {
						((ConeEmitter)curEmitter).Direction = (origDirection + rotationRad); //(gotta flip y axis)
					}

					curEmitter.ReleaseRotation.Value = origReleaseRotation + rotationRad;
					curEmitter.TriggerOffset = origTriggerOffset;
					curEmitter.TriggerOffset = GeomUtils.rotatePoint(curEmitter.TriggerOffset, Vector2.Zero, rotationRad);
				}
			}

            tPfx._particleEffect.Trigger(position);
			// One-shot effects go into the queue, and cleanup removes them once their timer allows
			// it.
			_queuedParticleEffects.Add(tPfx);
        }

		//BIG NOTE: the AddParticle function must be called with a single ID alone, in order for the cache lookup to happen properly
		//BIG NOTE: this method cannot be used for rotation, please use TriggerManaged once if you want that
		//BIG NOTE: This should autolook up texture based on particle path numbering convention always
        public static void TriggerManagedPersistent(int managedID, string particleEffectPath, Vector2 position, ParticleDepth particleDepth = ParticleDepth.OVER_LIGHTING,
            float rotationRad = 0f, ParticleEffect pEffect = null, string overrideParticleDirectory = null, ZipArchive zipArchive = null)
        {
            TimedParticleEffect tPfx = null;
            if (_managedIDToTimedParticleEffectDict.ContainsKey(managedID)) {
                tPfx = _managedIDToTimedParticleEffectDict[managedID];
            } else {
                tPfx = ManagedAddParticle(particleEffectPath, particleDepth, pEffect, overrideParticleDirectory, zipArchive);
                // A null result is still stored under the ID, so later calls with this ID find
                // null and skip every step until cleanup removes the entry.
                _managedIDToTimedParticleEffectDict.Add(managedID, tPfx);
            }

            if (tPfx != null && tPfx._particleEffect != null) {
                // A zero last position means no earlier trigger, so the first call produces no
                // offset. A source that really sits at the origin is also treated as new on every
                // call.
                if (tPfx._lastPosition == Vector2.Zero) {
                    tPfx._lastPosition = position;
                }

                tPfx.RefreshTimer();

				int numParticleEmitters = tPfx._particleEffect.Count;
				for (int i = 0; i < numParticleEmitters; i++) {
					//the emitter key is the effect path plus the emitter index
					string emitterKey = particleEffectPath + i.ToString();
					Emitter curEmitter = tPfx._particleEffect[i];
					if (curEmitter is ConeEmitter) {
						// These lookups throw KeyNotFoundException if ManagedAddParticle never
						// recorded originals for this path and emitter index, so the path passed
						// here must be the same one the effect was cached under.
						float origConeRotation = _particleEmitterToOriginalDirection[emitterKey];
						((ConeEmitter)curEmitter).Direction = (origConeRotation + rotationRad); //(gotta flip y axis)
					}
					float origReleaseRotation = _particleEmitterToOriginalRotation[emitterKey];
					curEmitter.ReleaseRotation.Value = origReleaseRotation + rotationRad;

					Vector2 origOffset = _particleEmitterToOriginalOffset[emitterKey];
					curEmitter.TriggerOffset = GeomUtils.rotatePoint(origOffset, Vector2.Zero, rotationRad);
                    // This is the distance the source moved since the last call. If the source
                    // goes from (100,50) to (110,50), every live particle is shifted by (10,0) so
                    // the trail follows the source.
                    Vector2 diffOffset = position - tPfx._lastPosition;
                    bool hasMaxmodifier = false;
                    int numModifiers = curEmitter.Modifiers.Count;
                    for (int j = 0; j < numModifiers; j++) {
                        var modifier = curEmitter.Modifiers[j] as VelocityClampModifier;
                        if (modifier != null) {
                            // Only emitters that carry a VelocityClampModifier with a maximum
                            // velocity of exactly 1 get their live particles dragged along; every
                            // other emitter leaves its particles where they were released.
                            if (modifier.MaximumVelocity == 1f) {
                                hasMaxmodifier = true;
                            }
                        }
                    }
                    if (hasMaxmodifier) {
                        // set new position of particle based on the offset difference.. 
                        int numParticles = curEmitter.Particles.Length;

                        for (int j = 0; j < curEmitter.ActiveParticlesCount; j++) {
                            Particle particle = curEmitter.Particles[j];
                            particle.Position = particle.Position + diffOffset;
                            // Particle is written back into the array after it is changed, which
                            // matters if Particle is a value type and the local is only a copy.
                            curEmitter.Particles[j] = particle;
                        }
                    }
				}

                tPfx._particleEffect.Trigger(position);
                tPfx._lastPosition = position;
            }
        }

		//This assumes you have already cached (not automanaged)
		//Please use the two Managed add functions instead of this
		//as they are much easier to use. The edge cases where
		//you'd use these low lvl methods are if you want your own iterators
		//through cached particle effects, otherwise you can use 
		//the TriggerManagedOnce when you just need one particle
		//effect in one location at a time, or the TriggerManagedPersistent
		//method for when you need the effect at a persistent position
		//over some time period, where time period is governed by your use case for
		//calling the method. 
		/*
         * Pseudo code
         * Create uniqueIDS (managedIDs) -> for each persistent particle location per character
         * if (no cached particle effect && (requested position != previous position))
         * -> GetNextCached -> null -> AddToCache -> manageID
         * else
         * ->GetCached(need to set some indicatoring to utilize which of the n particle effects 
         * should be used from a certain managed id)
         * for one particle effect, ref is given to it, set the fx to isIdle = false
         * one all particle fx `isIdle` = true, update ref to position>
         */
		private static TimedParticleEffect ManagedAddParticle(string particleEffectPath, ParticleDepth particleDepth, ParticleEffect pEffect = null, string overrideParticleDirectory = null, ZipArchive zipArchive = null)
		{
			ParticleEffectCache fxCache;
			// Only the first batch of instances for a path records the emitters' unrotated
			// direction, release rotation and trigger offset; later rotations are always applied
			// to these stored originals, so angles never accumulate from one trigger to the next.
			if (_particleEffectCacheDict.ContainsKey(particleEffectPath)) {
				fxCache = _particleEffectCacheDict[particleEffectPath];
			} else {
				fxCache = new ParticleEffectCache();
				_particleEffectCacheDict.Add(particleEffectPath, fxCache);
			}

			TimedParticleEffect retPfx = null;
			// This looks at the instance count, not at whether the key exists, because the cache
			// may have just been created empty a few lines above.
			if (GetNumCachedInstances(particleEffectPath) == 0) {
				var particleEffect = ManagedAddParticleHelper(particleEffectPath, fxCache, particleDepth, pEffect, overrideParticleDirectory, zipArchive);
                if (particleEffect == null) {
                    return null;
                }
				//Store in the particle effect the emitters orig rotation before we modify, only the first time
				//creating it, for the next one, or overrided version after it has already been cached for a given rotation
				// we can always add 360 degrees to last one, but I gotta handle different directions for each particle
				int numEmitters = particleEffect.Count;
				for (int i = 0; i < numEmitters; i++) {
					string emitterKey = particleEffectPath + i.ToString();
					// Keys are the effect path followed by the emitter index, so "fx/spark" with
					// emitter 1 gives "fx/spark1". The entry is added only once per key, and a
					// second add of an existing key would throw.
					if (!_particleEmitterToOriginalRotation.ContainsKey(emitterKey)) {
						var tEmitter = particleEffect[i] as ConeEmitter;
						if (tEmitter != null) {
							_particleEmitterToOriginalDirection.Add(emitterKey, tEmitter.Direction);
						}
						_particleEmitterToOriginalRotation.Add(emitterKey, particleEffect[i].ReleaseRotation);
						_particleEmitterToOriginalOffset.Add(emitterKey, particleEffect[i].TriggerOffset);
					}
				}

				retPfx = new TimedParticleEffect(particleEffect);
			} else {
				// An instance is reused only when it has no live particles, no emitter is in
				// cooldown, and every emitter has been triggered once; otherwise a new instance is
				// loaded and added to the cache.
				foreach (var particleEffect in fxCache._cachedParticleEffects) {
					bool hasCooldown = false;
					foreach (var emitter in particleEffect) {
						if (emitter.IsInCooldown() || !emitter.IsTriggeredOnce()) {
							hasCooldown = true;
							break;
						}
					}
					if (particleEffect.ActiveParticlesCount <= 0 && !hasCooldown) {
						retPfx = new TimedParticleEffect(particleEffect);

						//remove this fx from the queued particle effects
						int numQueuedParticles = _queuedParticleEffects.Count;
						for (int i = numQueuedParticles - 1; i >= 0; i--) {
							if (_queuedParticleEffects[i]._particleEffect == particleEffect) {
								_queuedParticleEffects.RemoveAt(i);
							}
						}

						//remove this fx from managed ID mappings
						var tileEffectList = new List<TimedParticleEffect>(_managedIDToTimedParticleEffectDict.Values);
						var tileKeys = new List<int>(_managedIDToTimedParticleEffectDict.Keys);
						int numManaged = tileKeys.Count;
						for (int i = numManaged - 1; i >= 0; i--) {
							if (tileEffectList[i] != null && tileEffectList[i]._particleEffect == particleEffect) {
								_managedIDToTimedParticleEffectDict.Remove(tileKeys[i]);
							}
						}

						break;
					}
				}

				if (retPfx == null) {
                    // If the helper returns null, this still wraps null in a TimedParticleEffect,
                    // so callers receive a non-null wrapper whose effect is null.
                    retPfx = new TimedParticleEffect(ManagedAddParticleHelper(particleEffectPath, fxCache, particleDepth, pEffect, overrideParticleDirectory, zipArchive));
				}
			}

			return retPfx;
		}

		//actual add for particle helper, since our lookup isn't LRU
		//we wrote it in a manner where when we look it up we need to put it back in
		private static ParticleEffect ManagedAddParticleHelper(string particleEffectPath, ParticleEffectCache fxCache, ParticleDepth particleDepth, ParticleEffect pEffect = null, string overrideParticleDirectory = null, ZipArchive zipArchive = null) {
			ParticleEffect particleEffect;
			if (pEffect != null) {
				particleEffect = pEffect;
			} else {
				particleEffect = ContentHandler.getParticleEffect(particleEffectPath);
			}

			if (particleEffect == null) {
				return null;
			}

            //load the texture of all emitter
            foreach (Emitter emitter in particleEffect)
            {
                // Emitters with an empty texture name keep whatever texture they already have and
                // are never marked as not triggered.
                if (emitter.ParticleTextureAssetName != "") {
                    if (overrideParticleDirectory != null) {
                        string path = overrideParticleDirectory + emitter.ParticleTextureAssetName + ".png";
                        // With an override directory, a missing file is skipped without an error
                        // and that emitter keeps its earlier texture.
                        if (File.Exists(path)) {
                            using (Stream fs = File.OpenRead(path)) {
                                emitter.ParticleTexture = ContentHandler.GetTextureRuntime(fs, path);
                            }
                        }
                    } else {
                        emitter.ParticleTexture = ContentHandler.GetTexture("ParticleEffects/particles/" + emitter.ParticleTextureAssetName);
                    }
                    // Emitters with a texture name are marked as not triggered yet. The reuse
                    // check in ManagedAddParticle skips instances whose emitters are still
                    // unmarked.
                    emitter.SetTriggeredOnce(false);
                }
            }

			//initialize the particle system
			particleEffect.Initialise();

			// Any depth not listed here draws over the lighting, the same as OVER_LIGHTING.
			switch (particleDepth)
			{
				case ParticleDepth.OVER_LIGHTING:
					_effectManager.Add(particleEffect);
					break;
				case ParticleDepth.UNDER_LIGHTING:
					_effectManagerUnder.Add(particleEffect);
					break;
				case ParticleDepth.UNDER_CREATURES:
					_effectManagerUnderCreatures.Add(particleEffect);
					break;
				case ParticleDepth.SCREEN:
					_effectManagerScreen.Add(particleEffect);
					break;
				case ParticleDepth.UNDER_SCREEN:
					_effectManagerUnderScreen.Add(particleEffect);
					break;
				default:
					_effectManager.Add(particleEffect);
					break;
			}

			fxCache.AddParticleEffect(particleEffect);

			return particleEffect;
		}

		/// <summary>
		/// This overload does no null check and has no override directory or zip option; a missing
		/// effect throws in the foreach.
		/// </summary>
		private static ParticleEffect ManagedAddParticleHelper(string particleEffectPath, ParticleEffectCache fxCache, ParticleDepth particleDepth)
		{
			ParticleEffect particleEffect = ContentHandler.getParticleEffect(particleEffectPath);

			//load the texture of all emitter
			foreach (Emitter emitter in particleEffect)
			{
				if (emitter.ParticleTextureAssetName != "")
				{
					emitter.ParticleTexture = ContentHandler.GetTexture("ParticleEffects/particles/" + emitter.ParticleTextureAssetName);
					emitter.SetTriggeredOnce(false);
				}
			}

			//initialize the particle system
			particleEffect.Initialise();

			switch (particleDepth)
			{
				case ParticleDepth.OVER_LIGHTING:
					_effectManager.Add(particleEffect);
					break;
				case ParticleDepth.UNDER_LIGHTING:
					_effectManagerUnder.Add(particleEffect);
					break;
				case ParticleDepth.UNDER_CREATURES:
					_effectManagerUnderCreatures.Add(particleEffect);
					break;
				case ParticleDepth.SCREEN:
					_effectManagerScreen.Add(particleEffect);
					break;
				case ParticleDepth.UNDER_SCREEN:
					_effectManagerUnderScreen.Add(particleEffect);
					break;
				default:
					_effectManager.Add(particleEffect);
					break;
			}

			fxCache.AddParticleEffect(particleEffect);

			return particleEffect;
		}


		/// <summary>
		/// This runs every 5000 ms of game time from Update. Only effects whose timers allow
		/// disposal are removed from both the managed-ID map and the once-queue; null entries
		/// in the managed-ID map are dropped as well.
		/// </summary>
		private static void ManagedCleanup()
		{
            var managedKeys = new List<int>(_managedIDToTimedParticleEffectDict.Keys);
			foreach (int tKey in managedKeys) {
				var tParticleEffect = _managedIDToTimedParticleEffectDict[tKey];
				if (tParticleEffect == null) {
					_managedIDToTimedParticleEffectDict.Remove(tKey);
					continue;
				}
				if (tParticleEffect.CanDispose()) {
					_managedIDToTimedParticleEffectDict.Remove(tKey);
					CleanParticle(tParticleEffect._particleEffect);
				}
			}

			int numQueuedParticles = _queuedParticleEffects.Count;
			for (int i = numQueuedParticles - 1; i >= 0; i--) {
				var tParticleEffect = _queuedParticleEffects[i];
				if (tParticleEffect.CanDispose()) {
					_queuedParticleEffects.RemoveAt(i);
					CleanParticle(tParticleEffect._particleEffect);
				}
			}
		}

		/// <summary>
		/// Every depth manager is searched here, so the effect is unregistered wherever it was
		/// added.
		/// </summary>
		private static void CleanParticle(ParticleEffect particleEffect)
		{
			_effectManager.Remove(particleEffect);
			_effectManagerUnder.Remove(particleEffect);
			_effectManagerUnderCreatures.Remove(particleEffect);
			_effectManagerScreen.Remove(particleEffect);
			_effectManagerUnderScreen.Remove(particleEffect);

			//there's gotta be a refactor, this is insane
			var particleCaches = new List<ParticleEffectCache>(_particleEffectCacheDict.Values);
			int numCaches = particleCaches.Count;
			// The walk stops at the first cache that holds the effect, which assumes each instance
			// lives in only one cache.
			for (int i = numCaches - 1; i >= 0; i--) {
				var curParticleCache = particleCaches[i];
				if (curParticleCache._cachedParticleEffects.Contains(particleEffect)) {
					curParticleCache._cachedParticleEffects.Remove(particleEffect);
					return;
				}
			}
		}
	}
}
