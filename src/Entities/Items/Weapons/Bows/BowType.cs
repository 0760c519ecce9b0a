/*
 * Names bow kinds; WOOD_BOW is the single member and the default.
 */
using System;

namespace SignsOfLife.Entities.Items.Weapons.Bows {
    [Serializable]
    internal enum BowType {
        WOOD_BOW
    }
}
