using System;
using SignsOfLife.Utils;

namespace SignsOfLife.Maps {
    /// <summary>
    /// Maps an item to a specific cell in a grid
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal interface IGridMapper<in T> {
        /// <summary>
        /// Maps the given item to a specific cell.
        /// </summary>
        /// <param name="item">The item to map to a cell.</param>
        /// <returns>An <see cref="IntPoint"/> containing the cell to which the item was mapped.</returns>
        IntPoint MapToCell(T item);

        /// <summary>
        /// Gets the size of the cell
        /// </summary>
        int cellSize { get; }
    }

    //An enum to indicate how a map should be generated
    [Serializable]
    internal enum MapGenType {
        /// <summary>
        /// NULL at 0 means no generation type chosen; the others pick the kind of map built.
        /// </summary>
        NULL,
        NEW_EARTH,
        STARTING_ASTEROID,
        HEPHAESTUS,
        PREFAB_BUILD,
        XENOID_BAUBLE
    }
    //An enum to determine the hostility levels of the parts of a map
    [Serializable]
    internal enum MapHostility {
        /// <summary>
        /// NULL at 0 is unset; LIGHT, MEDIUM and HEAVY rise in value as hostility rises.
        /// </summary>
        NULL,
        NONE = NULL,
        LIGHT,
        MEDIUM,
        HEAVY,
    }
    //An enum to define the different sizes a map can be
    [Serializable]
    internal enum MapSize {
        /// <summary>
        /// SMALL_DEEP is appended after LARGE, so values do not sort by size.
        /// </summary>
        NULL,
        SMALL,
        MEDIUM,
        LARGE,
        SMALL_DEEP
    }
}
