/*
 * Names container item kinds; BAG is zero, so default values read as BAG.
 */
using System;

namespace SignsOfLife.Entities.Items.Containers {
    [Serializable]
    internal enum ContainerItemType {
        BAG,
        CHEST,
        SATCHEL
    }
}
