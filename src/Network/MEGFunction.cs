/*
 * Names MEG functions, with NULL at zero as the unset default.
 */
using System;

namespace SignsOfLife.Network {
    [Serializable]
    internal enum MEGFunction {
        NULL,
        SCAN_LASER,
        MAP,
        LIGHT
    }
}
