/*
 * Lists twelve glaze flavors after NULL, which holds zero and is what an unassigned field reads
 * as.
 */
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables {
    [Serializable]
    internal enum GlazeType {
        NULL,
        CITRUS,
        SAVORY,
        SWEET,
        SPICY,
        TANGY,
        CREAMY,
        UMAMI,
        WOODY,
        EARTHY,
        NUTTY,
        PUNGEANT,
        STARCHY
    }
}
