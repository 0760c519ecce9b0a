/*
 * Declares build utility tool kinds with a zero NULL, plus a public melee animation enum in this
 * namespace.
 */
using System;

namespace SignsOfLife.Entities.Items.HeldItems {
    [Serializable]
    internal enum BuildUtilityToolType {
        NULL,
        SELECT_UTILITY_TOOL
    }

    /// <summary>
    /// The same four names are declared again as MeleeAnimationType in the Melee namespace; the two
    /// are distinct types, so converting between them needs a cast.
    /// </summary>
    [Serializable]
    public enum MeleeAnimationType {
        NULL,
        SPRITE,
        DEMINA,
        SPRITER
    }
}
