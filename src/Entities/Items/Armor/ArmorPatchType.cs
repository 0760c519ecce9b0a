/*
 * Names armor patch kinds; NULL is zero, the value an unassigned field holds.
 */
using System;

namespace SignsOfLife.Entities.Items.Armor {
    [Serializable]
    internal enum ArmorPatchType {
        NULL,
        OPTICAL_CAMO,
        CNT_MESH,
        CERAMIC_PLATES
    }
}
