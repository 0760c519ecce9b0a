// Replaces the Mercury Particle Engine (ProjectMercury.Emitters): an emitter releases particles
// at a trigger position and keeps them moving and ageing; ConeEmitter aims them into a cone.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;

namespace ProjectMercury.Emitters
{
    /// <summary>Releases particles from a point in every direction.</summary>
    public class Emitter
    {
        private float _lastTriggerTime = float.NegativeInfinity;
        private float _totalSeconds;
        private bool _triggeredOnce;

        public string Name { get; set; }
        /// <summary>Most particles alive at once.</summary>
        public int Budget { get; set; } = 100;
        /// <summary>Seconds a particle lives.</summary>
        public float Term { get; set; } = 1f;
        public int ReleaseQuantity { get; set; } = 1;
        /// <summary>Seconds that must pass between two triggers.</summary>
        public float MinimumTriggerPeriod { get; set; }
        public VariableFloat ReleaseSpeed { get; set; }
        public VariableFloat3 ReleaseColour { get; set; } = new VariableFloat3 { Value = Vector3.One };
        public VariableFloat ReleaseOpacity { get; set; } = 1f;
        public VariableFloat ReleaseScale { get; set; } = 1f;
        public VariableFloat ReleaseRotation;
        public Vector2 ReleaseImpulse { get; set; }
        public Vector2 TriggerOffset { get; set; }
        public EmitterBlendMode BlendMode { get; set; } = EmitterBlendMode.Alpha;
        public string ParticleTextureAssetName { get; set; } = "";
        public Texture2D ParticleTexture { get; set; }
        public Collection<Modifier> Modifiers { get; private set; } = new Collection<Modifier>();

        /// <summary>The live particles are the first ActiveParticlesCount of these.</summary>
        public Particle[] Particles { get; private set; } = new Particle[0];
        public int ActiveParticlesCount { get; private set; }

        public void Initialise()
        {
            Particles = new Particle[Math.Max(Budget, 0)];
            ActiveParticlesCount = 0;
        }

        public bool IsInCooldown()
        {
            return _totalSeconds - _lastTriggerTime < MinimumTriggerPeriod;
        }

        public bool IsTriggeredOnce()
        {
            return _triggeredOnce;
        }

        public void SetTriggeredOnce(bool triggeredOnce)
        {
            _triggeredOnce = triggeredOnce;
        }

        public void Trigger(Vector2 position, float totalSeconds)
        {
            if (totalSeconds - _lastTriggerTime < MinimumTriggerPeriod) return;
            _lastTriggerTime = totalSeconds;
            _triggeredOnce = true;
            for (int i = 0; i < ReleaseQuantity && ActiveParticlesCount < Particles.Length; i++)
            {
                Vector2 offset, force;
                GenerateOffsetAndForce(out offset, out force);
                Particle particle;
                particle.Position = position + TriggerOffset + offset;
                particle.Velocity = force * ReleaseSpeed.Sample() + ReleaseImpulse;
                particle.Colour = ReleaseColour.Sample();
                particle.Opacity = ReleaseOpacity.Sample();
                particle.Scale = ReleaseScale.Sample();
                particle.Rotation = ReleaseRotation.Sample();
                particle.Age = 0f;
                particle.Inception = totalSeconds;
                Particles[ActiveParticlesCount++] = particle;
            }
        }

        public void Update(float totalSeconds, float elapsedSeconds, bool applyModifiers)
        {
            _totalSeconds = totalSeconds;
            int i = 0;
            while (i < ActiveParticlesCount)
            {
                float age = Term > 0f ? (totalSeconds - Particles[i].Inception) / Term : 1f;
                if (age >= 1f)
                {
                    Particles[i] = Particles[--ActiveParticlesCount];
                    continue;
                }
                Particles[i].Age = age;
                Particles[i].Position += Particles[i].Velocity * elapsedSeconds;
                i++;
            }
            if (!applyModifiers) return;
            foreach (Modifier modifier in Modifiers) modifier.Process(elapsedSeconds, Particles, ActiveParticlesCount);
        }

        public Emitter DeepCopy()
        {
            Emitter copy = (Emitter)MemberwiseClone();
            copy.Modifiers = new Collection<Modifier>();
            foreach (Modifier modifier in Modifiers) copy.Modifiers.Add(modifier.DeepCopy());
            copy.Particles = (Particle[])Particles.Clone();
            return copy;
        }

        /// <summary>Where a released particle starts relative to the trigger, and its unit direction.</summary>
        protected virtual void GenerateOffsetAndForce(out Vector2 offset, out Vector2 force)
        {
            offset = Vector2.Zero;
            float angle = (float)(ParticleEffect.Random.NextDouble() * MathHelper.TwoPi);
            force = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }

    /// <summary>Releases particles into a cone around Direction (radians) ConeAngle wide.</summary>
    public class ConeEmitter : Emitter
    {
        public float Direction { get; set; }
        public float ConeAngle { get; set; }

        protected override void GenerateOffsetAndForce(out Vector2 offset, out Vector2 force)
        {
            offset = Vector2.Zero;
            float angle = Direction + ConeAngle * 0.5f * VariableFloat.RandomSign();
            force = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }
}
