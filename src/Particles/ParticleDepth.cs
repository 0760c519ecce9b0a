using System;

/*
 * Each particle has a depth enum that corresponds to a separate layer the particle is drawn on.
*/

namespace SignsOfLife.Particles {
    /// <summary>
    /// Each member is a separate draw layer, but the values are not in drawing order; UNDER_SCREEN
    /// comes after SCREEN.
    /// </summary>
    [Serializable]
    internal enum ParticleDepth {
        OVER_LIGHTING,
        UNDER_LIGHTING,
        SCREEN,
        UNDER_SCREEN,
        UNDER_CREATURES
    }
}
