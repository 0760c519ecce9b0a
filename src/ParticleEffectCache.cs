/*
 * Hands out particle effects in round-robin order. Effects are added up front, and each
 * GetNextCachedParticleEffectInstance call returns the current one and advances an index that
 * wraps to zero, so with three effects successive calls give 0, 1, 2, 0.
 */
using System.Collections.Generic;
using ProjectMercury;

namespace SignsOfLife
{
    namespace Particles
    {
        internal class ParticleEffectCache
        {
            public List<ParticleEffect> _cachedParticleEffects = new List<ParticleEffect>();
            private int _curCachedParticleEffectIndex;

            public ParticleEffectCache()
            {
            }

            public void AddParticleEffect(ParticleEffect particleEffect)
            {
                _cachedParticleEffects.Add(particleEffect);
            }

            public ParticleEffect GetNextCachedParticleEffectInstance()
            {
                // Calling this before any effect has been added indexes an empty list and throws.
                ParticleEffect cachedParticleEffect = _cachedParticleEffects[_curCachedParticleEffectIndex];
                ++_curCachedParticleEffectIndex;
                if (_curCachedParticleEffectIndex >= _cachedParticleEffects.Count)
                {
                    _curCachedParticleEffectIndex = 0;
                }
                return cachedParticleEffect;
            }

            public int GetNumInstances()
            {
                return _cachedParticleEffects.Count;
            }
        }
    }
}
