/*
 * Names tree age, canopy, segment, size and species kinds; each enum numbers its members from
 * zero.
 */
using System;

namespace SignsOfLife.Entities.Plants {
    [Serializable]
    internal enum TreeAge {
        YOUNG,
        FULLY_GROWN
    }

    /// <summary>
    /// Only the canopy enum has NULL at zero; an unset age, segment, size or species reads as
    /// YOUNG, BASE, SMALL or WOOD instead.
    /// </summary>
    [Serializable]
    internal enum TreeCanopyType {
        NULL,
        WOOD_0,
        WOOD_1,
        WOOD_2,
        RUBBER_0,
        APPLE_0,
        PEACH_0,
        EARTHWOOD
    }

    [Serializable]
    internal enum TreeSegmentType {
        BASE,
        TRUNK,
        PRIMARY_LIMB,
        SECONDARY_LIMB,
        TERTIARY_LIMB,
        TIP,
        /// <summary>
        /// LARGEBASE is last, so it takes value six rather than sitting next to BASE.
        /// </summary>
        LARGEBASE
    }

    [Serializable]
    internal enum TreeSize {
        SMALL,
        MEDIUM,
        LARGE,
        VERYLARGE
    }

    [Serializable]
    internal enum TreeSpecies {
        WOOD,
        RUBBER,
        EARTHFRUIT
    }
}
