/*
 * Declares Enums as an empty class with no members.
 */
namespace SignsOfLife.Utils
{
    class Enums
    {
    }
}
