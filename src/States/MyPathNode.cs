using SignsOfLife.Utils;

namespace SignsOfLife.States
{
    /// <summary>
    /// A cell of a path-finding grid; X and Y are its grid indices.
    /// </summary>
    public class MyPathNode : IPathNode<object>
    {
        public bool IsWall;
        public int X;
        public int Y;

        public bool IsWalkable(object inContext)
        {
            return !IsWall;
        }
    }
}
