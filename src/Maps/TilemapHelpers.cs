using System;

namespace SignsOfLife.Maps {

    /// <summary>
    /// The directions of the neighbors of a given tile, including diagonals.
    /// </summary>
    [Serializable]
    public enum TileNeighbor {
        /// <summary>
        /// NULL at 0 keeps a default value from naming a direction; the four edge neighbours come
        /// before the diagonals.
        /// </summary>
        NULL,
        /// <summary>
        /// The neighbor on top of this tile.
        /// </summary>
        Top,
        /// <summary>
        /// The neighbor to the right of this tile.
        /// </summary>
        Right,
        /// <summary>
        /// The neighbor below this tile.
        /// </summary>
        Bottom,
        /// <summary>
        /// The neighbor to the left of this tile.
        /// </summary>
        Left,
        /// <summary>
        /// The neighbor to the top-right of this tile.
        /// </summary>
        TopRight,
        /// <summary>
        /// The neighbor to the bottom-right of this tile.
        /// </summary>
        BottomRight,
        /// <summary>
        /// The neighbor to the bottom-left of this tile.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// The neighbor to the top-left of this tile.
        /// </summary>
        TopLeft
    }

    /// <summary>
    /// NULL at 0 means the tile has no property.
    /// </summary>
    [Serializable]
    internal enum TileProperty {
        NULL,
        FIRE,
        RADIATION,
        CORROSION
    }
}
