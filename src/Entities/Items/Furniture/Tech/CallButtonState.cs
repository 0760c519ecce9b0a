/*
 * Names call button states by elevator position and motion; ELEVATOR_PRESENT, value zero, is the
 * default.
 */
using System;

namespace SignsOfLife.Entities.Items.Furniture.Tech {
    [Serializable]
    internal enum CallButtonState {
        ELEVATOR_PRESENT,
        ELEVATOR_ASCENDING,
        ELEVATOR_DESCENDING,
        ELEVATOR_NOT_PRESENT
    }
}
