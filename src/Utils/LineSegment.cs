using Microsoft.Xna.Framework;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// A straight piece of a bolt or tunnel path; _alpha is its draw opacity.
    /// </summary>
    public class LineSegment
    {
        public Vector2 StartPoint;
        public Vector2 EndPoint;
        public float _alpha = 1f;

        public LineSegment(Vector2 startPoint, Vector2 endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }
}
