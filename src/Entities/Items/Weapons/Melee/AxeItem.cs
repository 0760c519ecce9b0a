/*
 * Names axe kinds and the four melee weapon categories; each first member is its enum's default.
 */
using System;

namespace SignsOfLife.Entities.Items.Weapons.Melee {
    [Serializable]
    internal enum AxeType {
        BASALT_AXE
    }
    [Serializable]
    internal enum MeleeWeaponType {
        AXE,
        PICK,
        SWORD,
        SPEAR
    }
}
