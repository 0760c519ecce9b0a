/*
 * Declares a public class constructed from integers named startX and endX.
 */
namespace SignsOfLife.Utils
{
    public class IntLineSegment
    {
        public IntLineSegment(int startX, int endX)
        {
        }
    }
}
