/*
 * Names point-of-interest kinds; NULL at zero is the default value.
 */
using System;

namespace SignsOfLife.Maps {
    [Serializable]
    public enum POIType {
        NULL,
        GENERIC,
        BACKPACK,
        SIGNAL_DECODER,
        PLAYER
    }
}
