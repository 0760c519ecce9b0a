/*
 * Names actions an item can perform or undergo, plus a SuckableType; both enums number implicitly
 * from zero.
 */
using System;

namespace SignsOfLife.Entities.Items {
    [Serializable]
    internal enum ItemAction {
        NULL,
        SHATTER,
        LIGHT,
        EXPLODE,
        OPEN,
        CLOSE,
        FIRE_SOUND,
        EJECT_ITEMS,
        PLANT,
        EXTINGUISH,
        ADD_COAL,
        PICK,
        PICK_MATURE,
        GROWTH_STATE,
        STOMP,
        TRIGGER,
        RESET,
        MOVE_UP,
        MOVE_DOWN
    }

    /// <summary>
    /// NORMAL comes first, so an unassigned SuckableType is NORMAL, not NONE.
    /// </summary>
    [Serializable]
    internal enum SuckableType {
        NORMAL,
        HOVER_ONLY,
        NONE
    }
}
