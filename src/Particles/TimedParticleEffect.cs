using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using ProjectMercury;

namespace SignsOfLife.Particles
{
	/// <summary>
	/// A managed effect and the time it was last triggered; ParticleHandler's cleanup drops it once it
	/// has been left alone for a while and has no live particles.
	/// </summary>
	class TimedParticleEffect
	{
		private const double DISPOSE_AFTER_MS = 5000;

		// The first emitter's settings as the effect was loaded, kept per effect instance so that a
		// reused instance is rotated from its originals and rotations never build on each other.
		private static ConditionalWeakTable<ParticleEffect, EmitterData> _originalEmitterData = new ConditionalWeakTable<ParticleEffect, EmitterData>();

		public ParticleEffect _particleEffect;
		public Vector2 _lastPosition;
		private DateTime _lastRefreshTime;
		private EmitterData _originalData;

		public TimedParticleEffect(ParticleEffect particleEffect)
		{
			_particleEffect = particleEffect;
			_lastRefreshTime = DateTime.Now;
			if (particleEffect != null && particleEffect.Count > 0)
			{
				_originalData = _originalEmitterData.GetValue(particleEffect, effect => new EmitterData(effect[0]));
			}
		}

		public float OrigDirection
		{
			get { return _originalData != null ? _originalData.OriginalDirection : 0f; }
		}

		public float OrigReleaseRotation
		{
			get { return _originalData != null ? _originalData.OriginalReleaseRotationValue : 0f; }
		}

		public Vector2 OrigTriggerOffset
		{
			get { return _originalData != null ? _originalData.OriginalTriggerOffset : Vector2.Zero; }
		}

		public void RefreshTimer()
		{
			_lastRefreshTime = DateTime.Now;
		}

		public bool CanDispose()
		{
			if (_particleEffect == null)
			{
				return true;
			}
			return _particleEffect.ActiveParticlesCount <= 0 && (DateTime.Now - _lastRefreshTime).TotalMilliseconds >= DISPOSE_AFTER_MS;
		}
	}
}
