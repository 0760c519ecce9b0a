/*
 * Names ways of consuming an item; DRINK is zero and so the default.
 */
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables {
    [Serializable]
    internal enum ConsumeAction {
        DRINK,
        EAT,
        CHUG
    }
}
