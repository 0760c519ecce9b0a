/*
 * Four compass directions numbered 1 to 4, with NULL as the zero default.
 */
namespace SignsOfLife.Utils
{

    enum Direction : int
    {
        NULL,
        NORTH,
        SOUTH,
        EAST,
        WEST
    }
}
