namespace SignsOfLife.Particles
{
    /// <summary>
    /// A particle effect hooked to modded content: Key names the trigger, PFXPath is the effect
    /// under ParticleEffects/, PointName the animation point it is emitted from. Automatic
    /// effects fire from the animation by themselves, once per key or, when Continuous, every
    /// frame at their point.
    /// </summary>
    class PFXData
    {
        public string Key { get; set; }
        public string PFXPath { get; set; }
        public ParticleDepth ParticleDepth { get; set; }
        public string PointName { get; set; }
        public bool Automatic { get; set; }
        public bool Continuous { get; set; }
    }
}
