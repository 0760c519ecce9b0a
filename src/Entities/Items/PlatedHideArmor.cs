using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Entity_Components.Stats;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// This class has no members.
    /// </summary>
    internal class PlatedHideArmor
    {
    }
}
