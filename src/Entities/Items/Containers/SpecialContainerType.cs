/*
 * Names special container roles, with NULL at zero as the default value.
 */
using System;

namespace SignsOfLife.Entities.Items.Containers {
    [Serializable]
    internal enum SpecialContainerType {
        NULL,
        EQUIPMENT,
        ITEMS,
        MEG,
        MATERIALS,
        BLOCKS
    }
}
