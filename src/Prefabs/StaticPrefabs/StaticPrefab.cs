using System;

namespace SignsOfLife.Prefabs.StaticPrefabs {
    /// <summary>
    /// Same member names and values as the melee animation enums, but a separate type.
    /// </summary>
    [Serializable]
    public enum PrefabAnimationType {
        NULL,
        SPRITE,
        DEMINA,
        SPRITER
    }

    /// <summary>
    /// RETURN_TO_HOME is 0, so a default head state returns home.
    /// </summary>
    [Serializable]
    internal enum PrinterHeadState {
        RETURN_TO_HOME,
        PRINT_RIGHT,
        MOVE_TO_LEFT,
        MOVE_UP_ONE,
        MOVE_TO_POSITION,
        PRINT_TO_POSITION
    }

    /// <summary>
    /// NULL at 0 means no behaviour; the others are stored by value, so new ones go at the end.
    /// </summary>
    [Serializable]
    internal enum StaticPrefabBehavior {
        NULL,
        OPEN_DOOR,
        CLOSE_DOOR,
        PRINT,
        MOVE_UP,
        MOVE_DOWN,
        RESPAWNER_SCAN,
        RAISE,
        LOWER,
        USE,
        LIGHT,
        INSTALL_CYBERNETICS
    }

    /// <summary>
    /// Not marked serializable, unlike the enums around it. TOP_ALIGNED and BOTTOM_ALIGNED are
    /// vertical and share one enum with the horizontal anchors.
    /// </summary>
    public enum DrawAnchor {
        NULL,
        //The left-most point will be aligned to the given position
        LEFT_ALIGNED,
        //The right-most point will be aligned to the given position
        RIGHT_ALIGNED,
        //The center will be aligned to the given position
        CENTER_ALIGNED,
        //The top will be aligned to the given position
        TOP_ALIGNED,
        //The bottom will be aligned to the given position
        BOTTOM_ALIGNED,
    }

    /// <summary>
    /// Holds only the horizontal anchors, with the same values as the matching members of
    /// DrawAnchor.
    /// </summary>
    internal enum HorizontalDrawAnchor {
        NULL,
        //The left-most point will be aligned to the given position
        LEFT_ALIGNED,
        //The right-most point will be aligned to the given position
        RIGHT_ALIGNED,
        //The center will be aligned to the given position
        CENTER_ALIGNED,
    }

    internal abstract class StaticPrefab {
        public StaticPrefab() {
        }

        public StaticPrefab(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType) {
        }
    }
}
