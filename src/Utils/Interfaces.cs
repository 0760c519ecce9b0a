/*
 * Pathfinding helper contracts: walkability for a given context, plus a settable integer weight
 * and a settable integer index on the implementing object.
 */
using System;

namespace SignsOfLife.Utils
{
    public interface IPathNode<TUserContext>
    {
        bool IsWalkable(TUserContext inContext);
    }
    public interface IWeighted
    {
        int Weight { get; set; }
    }
    public interface IIndexedObject
    {
        int Index { get; set; }
    }
}
