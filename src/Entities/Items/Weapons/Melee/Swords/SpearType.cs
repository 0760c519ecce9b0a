/*
 * Names spear kinds; IRON_SPEAR is the only member and the default.
 */
using System;

namespace SignsOfLife.Entities.Items.Weapons.Melee.Swords {
    [Serializable]
    internal enum SpearType {
        IRON_SPEAR
    }
}
