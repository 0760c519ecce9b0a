/*
 * Tells over-time from instant potion effects, with NULL as the zero default.
 */
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables.Potions {
    [Serializable]
    internal enum PotionEffectType {
        NULL,
        OVER_TIME_EFFECT,
        INSTANT_EFFECT
    }
}
