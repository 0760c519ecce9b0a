/*
 * Names computer states from OFF through MAIN_INTRO; OFF is zero, so an unassigned state reads as
 * OFF.
 */
using System;

namespace SignsOfLife.Prefabs.StaticPrefabs {
    [Serializable]
    internal enum ComputerState {
        OFF,
        BOOTING,
        MAIN,
        MESSAGE,
        MESSAGE_PLAYING,
        DOWNLOAD,
        DOWNLOAD_ERROR,
        COMM,
        HACKED,
        BROKEN,
        COMM_NO_DECODER,
        COMM_INTRO,
        MAIN_INTRO
    }
}
