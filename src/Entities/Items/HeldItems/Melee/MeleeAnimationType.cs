/*
 * Public melee animation kinds with NULL at zero; this type is distinct from the same-named enum
 * in HeldItems.
 */
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Melee {
    [Serializable]
    public enum MeleeAnimationType {
        NULL,
        SPRITE,
        DEMINA,
        SPRITER
    }

}
