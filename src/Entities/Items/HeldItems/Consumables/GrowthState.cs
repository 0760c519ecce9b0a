/*
 * Names three growth stages; FRUIT, value zero, is the default value.
 */
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables {
    [Serializable]
    internal enum GrowthState {
        FRUIT,
        FRUITED_PLANTED,
        MATURE
    }
}
