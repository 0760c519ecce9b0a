/*
 * Names magic structure kinds; GATE_PORTAL, value zero, is the default, with no NULL.
 */
using System;

namespace SignsOfLife.Entities.MagicStructures {
    [Serializable]
    public enum MagicStructureType {
        GATE_PORTAL,
        MEND_AREA,
        RECALL_ENTRY,
        RECALL_EXIT,
        FLASH_FREEZE
    }
}
