/*
 * Declares an empty class with no members or behaviour.
 */
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items
{
    internal class PlatedHideArmor
    {
    }
}
