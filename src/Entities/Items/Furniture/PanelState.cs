/*
 * Lists panel states from OFF, value zero, through POWERDOWN, value four.
 */
using System;

namespace SignsOfLife.Entities.Items.Furniture {
    [Serializable]
    internal enum PanelState {
        OFF,
        POWERUP,
        IDLE,
        ACTIVE,
        POWERDOWN
    }
}
