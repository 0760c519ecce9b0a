/*
 * The constructor picks the "squeaky_toy_var2" sprite and sets the name, description and inventory
 * type; all behavior comes from SqueakToy.
 */
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    class SqueakToy_Chicken : SqueakToy
    {
        public SqueakToy_Chicken()
            : base("squeaky_toy_var2")
        {
            Name = "Chicken Squeak Toy";
            Description = "A squeaky dog toy.";
            NewInventoryItemType = InventoryItemType.SQUEAKTOY_CHICKEN;
        }
    }
}
