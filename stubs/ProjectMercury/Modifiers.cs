// Replaces the Mercury Particle Engine (ProjectMercury.Modifiers): modifiers change live particles
// each update (clamp speed, gravity, damping, spin, and fade/scale/colour over their life).
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    public abstract class Modifier
    {
        public abstract void Process(float elapsedSeconds, Particle[] particles, int count);

        public Modifier DeepCopy()
        {
            return (Modifier)MemberwiseClone();
        }
    }

    public class VelocityClampModifier : Modifier
    {
        public float MaximumVelocity { get; set; }

        public override void Process(float elapsedSeconds, Particle[] particles, int count)
        {
            for (int i = 0; i < count; i++)
            {
                float speed = particles[i].Velocity.Length();
                if (speed > MaximumVelocity) particles[i].Velocity *= MaximumVelocity / speed;
            }
        }
    }

    public class LinearGravityModifier : Modifier
    {
        public Vector2 Gravity { get; set; }

        public override void Process(float elapsedSeconds, Particle[] particles, int count)
        {
            for (int i = 0; i < count; i++) particles[i].Velocity += Gravity * elapsedSeconds;
        }
    }

    public class DampingModifier : Modifier
    {
        /// <summary>Share of the velocity lost per second.</summary>
        public float DampingCoefficient { get; set; }

        public override void Process(float elapsedSeconds, Particle[] particles, int count)
        {
            float keep = MathHelper.Clamp(1f - DampingCoefficient * elapsedSeconds, 0f, 1f);
            for (int i = 0; i < count; i++) particles[i].Velocity *= keep;
        }
    }

    public class RotationModifier : Modifier
    {
        /// <summary>Radians per second.</summary>
        public float RotationRate { get; set; }

        public override void Process(float elapsedSeconds, Particle[] particles, int count)
        {
            for (int i = 0; i < count; i++) particles[i].Rotation += RotationRate * elapsedSeconds;
        }
    }

    public class OpacityInterpolator2 : Modifier
    {
        public float InitialOpacity { get; set; } = 1f;
        public float FinalOpacity { get; set; }

        public override void Process(float elapsedSeconds, Particle[] particles, int count)
        {
            for (int i = 0; i < count; i++) particles[i].Opacity = MathHelper.Lerp(InitialOpacity, FinalOpacity, particles[i].Age);
        }
    }

    public class ScaleInterpolator2 : Modifier
    {
        public float InitialScale { get; set; } = 1f;
        public float FinalScale { get; set; } = 1f;

        public override void Process(float elapsedSeconds, Particle[] particles, int count)
        {
            for (int i = 0; i < count; i++) particles[i].Scale = MathHelper.Lerp(InitialScale, FinalScale, particles[i].Age);
        }
    }

    public class ColourInterpolator2 : Modifier
    {
        public Vector3 InitialColour { get; set; } = Vector3.One;
        public Vector3 FinalColour { get; set; } = Vector3.One;

        public override void Process(float elapsedSeconds, Particle[] particles, int count)
        {
            for (int i = 0; i < count; i++) particles[i].Colour = Vector3.Lerp(InitialColour, FinalColour, particles[i].Age);
        }
    }
}
