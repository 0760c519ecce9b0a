/*
 * Pathfinding contracts: a node answers walkability for a context the caller supplies, and an
 * indexed object carries a settable integer index.
 */
using System;

namespace TerrainGeneratorShared.Pathfinding.SignsOfLife.Utils
{
    public interface IPathNode<TUserContext>
    {
        bool IsWalkable(TUserContext inContext);
    }
    public interface IIndexedObject
    {
        int Index { get; set; }
    }
}
