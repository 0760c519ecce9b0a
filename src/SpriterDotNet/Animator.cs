// Completes the game's SpriterDotNet fork.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpriterDotNet
{
	/// <summary>
	/// Plays the animations of one entity: keeps the time (in milliseconds) of the current
	/// animation, blends towards the next during a transition, raises the events and the end of
	/// each animation, and leaves the sampled frame in FrameData for drawing.
	/// </summary>
	public abstract class Animator<TSprite, TSound>
	{
		public event Action<string> AnimationFinished;
		public event Action<string> EventTriggered;

		public SpriterEntity Entity { get; private set; }
		public IAssetProvider<TSprite> SpriteProvider { get; set; }
		public IFrameDataProvider DataProvider { get; set; }
		public FrameData FrameData { get; protected set; }

		public SpriterAnimation CurrentAnimation { get; private set; }
		public SpriterAnimation NextAnimation { get; private set; }

		public float Speed { get; set; }
		public float Time { get; set; }

		private Dictionary<string, SpriterAnimation> _animations = new Dictionary<string, SpriterAnimation>();
		private float _transitionTime;
		private float _totalTransitionTime;
		private bool _justStarted;

		protected Animator(SpriterEntity entity, IAssetProvider<TSprite> spriteProvider, IFrameDataProvider dataProvider = null)
		{
			SpriteProvider = spriteProvider ?? new DefaultAssetProvider<TSprite>();
			DataProvider = dataProvider ?? new DefaultFrameDataProvider();
			Speed = 1f;
			SetEntity(entity);
		}

		public float Length
		{
			get { return CurrentAnimation != null ? CurrentAnimation.Length : 0f; }
		}

		/// <summary>
		/// The played part of the current animation, from 0 to 1.
		/// </summary>
		public float Progress
		{
			get { return Length > 0f ? Time / Length : 1f; }
			set { Time = Math.Max(0f, Math.Min(1f, value)) * Length; }
		}

		public IEnumerable<string> GetAnimations()
		{
			return _animations.Keys;
		}

		/// <summary>
		/// Switches to another entity of the same file, keeping the animation of the same name if
		/// it has one, else playing its first.
		/// </summary>
		public void SetEntity(SpriterEntity entity)
		{
			Entity = entity;
			_animations = entity.Animations.GroupBy(a => a.Name).ToDictionary(g => g.Key, g => g.First());

			SpriterAnimation animation = null;
			if (CurrentAnimation != null)
			{
				_animations.TryGetValue(CurrentAnimation.Name, out animation);
			}
			animation = animation ?? entity.Animations.FirstOrDefault();
			if (animation != null)
			{
				Play(animation);
			}
		}

		/// <summary>
		/// Starts the named animation from its beginning; an unknown name leaves the animator as
		/// it is.
		/// </summary>
		public void Play(string name)
		{
			SpriterAnimation animation;
			if (name != null && _animations.TryGetValue(name, out animation))
			{
				Play(animation);
			}
		}

		public void Play(SpriterAnimation animation)
		{
			CurrentAnimation = animation;
			NextAnimation = null;
			Time = 0f;
			_justStarted = true;
			FrameData = DataProvider.GetFrameData(0f, 0f, 0f, animation);
		}

		/// <summary>
		/// Blends from the current animation into the named one over totalTransitionTime
		/// milliseconds, then plays it on.
		/// </summary>
		public void Transition(string name, float totalTransitionTime)
		{
			SpriterAnimation animation;
			if (name == null || !_animations.TryGetValue(name, out animation))
			{
				return;
			}

			if (CurrentAnimation == null || totalTransitionTime <= 0f)
			{
				Play(animation);
				return;
			}

			NextAnimation = animation;
			_transitionTime = 0f;
			_totalTransitionTime = totalTransitionTime;
		}

		public virtual void Update(float deltaTime)
		{
			if (CurrentAnimation == null)
			{
				return;
			}

			float elapsed = deltaTime * Speed;
			float factor = 0f;
			if (NextAnimation != null)
			{
				_transitionTime += Math.Abs(deltaTime);
				factor = _transitionTime / _totalTransitionTime;
				if (factor >= 1f)
				{
					float progress = Progress;
					CurrentAnimation = NextAnimation;
					NextAnimation = null;
					Time = progress * Length;
					factor = 0f;
				}
			}

			Advance(elapsed);

			if (CurrentAnimation != null)
			{
				FrameData = DataProvider.GetFrameData(Time, elapsed, factor, CurrentAnimation, NextAnimation);
			}
		}

		private void Advance(float elapsed)
		{
			SpriterAnimation animation = CurrentAnimation;
			float length = animation.Length;
			float previous = Time;
			bool includeStart = _justStarted;
			_justStarted = false;

			if (length <= 0f)
			{
				Time = 0f;
				return;
			}

			float time = previous + elapsed;
			bool finished = false;
			if (elapsed >= 0f)
			{
				if (time >= length && previous < length)
				{
					finished = true;
				}
				if (time >= length)
				{
					if (animation.Looping)
					{
						if (!RaiseEvents(animation, previous, length, includeStart))
						{
							return;
						}
						time %= length;
						previous = 0f;
						includeStart = true;
					}
					else
					{
						time = length;
					}
				}
				if (!RaiseEvents(animation, previous, time, includeStart))
				{
					return;
				}
			}
			else
			{
				if (time <= 0f && previous > 0f)
				{
					finished = true;
				}
				if (time < 0f)
				{
					time = animation.Looping ? length + time % length : 0f;
				}
			}

			Time = time;
			if (finished && AnimationFinished != null)
			{
				AnimationFinished(animation.Name);
			}
		}

		/// <summary>
		/// Answers false when a handler started another animation, whose time then stands.
		/// </summary>
		private bool RaiseEvents(SpriterAnimation animation, float from, float to, bool includeFrom)
		{
			if (EventTriggered == null)
			{
				return true;
			}

			foreach (SpriterTimeline eventline in animation.Eventlines)
			{
				foreach (SpriterTimelineKey key in eventline.Keys)
				{
					if ((key.Time > from || (includeFrom && key.Time == from)) && key.Time <= to)
					{
						EventTriggered(eventline.Name);
						if (CurrentAnimation != animation || _justStarted)
						{
							return false;
						}
					}
				}
			}
			return true;
		}
	}
}
