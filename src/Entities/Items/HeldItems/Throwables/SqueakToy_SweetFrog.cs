/*
 * The constructor picks the "squeaky_toy_var1" sprite and sets the name, description and inventory
 * type; all behavior comes from SqueakToy.
 */
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    class SqueakToy_SweetFrog : SqueakToy
    {
        public SqueakToy_SweetFrog()
            : base("squeaky_toy_var1")
        {
            Name = "Squeak Toy";
            Description = "A squeaky dog toy.";
            NewInventoryItemType = InventoryItemType.SQUEAKTOY_FROG;
        }
    }
}
