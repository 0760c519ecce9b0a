// Replaces the Mercury Particle Engine (ProjectMercury): an effect is a list of emitters that
// release, move, age and drop particles; the manager updates a list of effects for one renderer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Controllers;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

namespace ProjectMercury
{
    public struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector3 Colour;
        public float Opacity;
        public float Scale;
        public float Rotation;
        /// <summary>0 when released, 1 at the end of the emitter's Term.</summary>
        public float Age;
        public float Inception;
    }

    /// <summary>A value released as Value plus or minus up to Variation.</summary>
    public struct VariableFloat
    {
        public float Value;
        public float Variation;

        public float Sample()
        {
            return Value + Variation * RandomSign();
        }

        internal static float RandomSign()
        {
            return (float)(ParticleEffect.Random.NextDouble() * 2.0 - 1.0);
        }

        public static implicit operator float(VariableFloat value)
        {
            return value.Value;
        }

        public static implicit operator VariableFloat(float value)
        {
            return new VariableFloat { Value = value };
        }
    }

    public struct VariableFloat3
    {
        public Vector3 Value;
        public Vector3 Variation;

        public Vector3 Sample()
        {
            return Value + Variation * new Vector3(VariableFloat.RandomSign(), VariableFloat.RandomSign(), VariableFloat.RandomSign());
        }
    }

    public class ParticleEffect : Collection<Emitter>
    {
        internal static readonly Random Random = new Random();
        private float _totalSeconds;

        public string Name { get; set; }
        public Collection<Controller> Controllers { get; private set; } = new Collection<Controller>();

        public int ActiveParticlesCount
        {
            get
            {
                int count = 0;
                foreach (Emitter emitter in this) count += emitter.ActiveParticlesCount;
                return count;
            }
        }

        /// <summary>Makes every emitter's particle buffer; call before triggering.</summary>
        public void Initialise()
        {
            foreach (Emitter emitter in this) emitter.Initialise();
        }

        /// <summary>Loads each emitter's texture by its asset name; a missing one stays unset.</summary>
        public void LoadContent(ContentManager content)
        {
            foreach (Emitter emitter in this)
            {
                if (string.IsNullOrEmpty(emitter.ParticleTextureAssetName)) continue;
                try
                {
                    emitter.ParticleTexture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(emitter.ParticleTextureAssetName);
                }
                catch (ContentLoadException)
                {
                }
            }
        }

        public void Trigger(Vector2 position)
        {
            foreach (Emitter emitter in this) emitter.Trigger(position, _totalSeconds);
        }

        public void Update(float elapsedSeconds, bool applyModifiers)
        {
            _totalSeconds += elapsedSeconds;
            foreach (Emitter emitter in this) emitter.Update(_totalSeconds, elapsedSeconds, applyModifiers);
        }

        /// <summary>A copy sharing nothing changeable with this effect (textures are shared).</summary>
        public ParticleEffect DeepCopy()
        {
            ParticleEffect copy = new ParticleEffect { Name = Name };
            foreach (Emitter emitter in this) copy.Add(emitter.DeepCopy());
            foreach (Controller controller in Controllers) copy.Controllers.Add(controller.DeepCopy());
            return copy;
        }
    }

    public class ParticleEffectManager : List<ParticleEffect>
    {
        public ParticleEffectManager(Renderer renderer)
        {
            Renderer = renderer;
        }

        public Renderer Renderer { get; private set; }

        /// <summary>Moves and ages every effect's particles; applyModifiers also runs their modifiers.</summary>
        public void Update(float elapsedSeconds, bool applyModifiers)
        {
            for (int i = 0; i < Count; i++) this[i].Update(elapsedSeconds, applyModifiers);
        }
    }
}
