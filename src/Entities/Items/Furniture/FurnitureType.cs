/*
 * Names furniture kinds; TABLE is the only member, so it is also the default.
 */
using System;

namespace SignsOfLife.Entities.Items.Furniture {
    [Serializable]
    internal enum FurnitureType {
        TABLE
    }
}
