/*
 * Records an emitter's release rotation value and trigger offset at construction, plus the
 * direction when it is a cone emitter, so the starting values can be read back later.
 */
using Microsoft.Xna.Framework;
using ProjectMercury.Emitters;

namespace SignsOfLife
{
    namespace Particles
    {
        internal class EmitterData
        {
            public float OriginalReleaseRotationValue;
            public float OriginalDirection;
            public Vector2 OriginalTriggerOffset;

            public EmitterData(Emitter emitter)
            {
                // For any other emitter type OriginalDirection keeps its default of zero.
                if (emitter is ConeEmitter)
                {
                    ConeEmitter coneEmitter = emitter as ConeEmitter;
                    OriginalDirection = coneEmitter.Direction;
                }
                OriginalReleaseRotationValue = emitter.ReleaseRotation.Value;
                OriginalTriggerOffset = emitter.TriggerOffset;
            }
        }
    }
}
