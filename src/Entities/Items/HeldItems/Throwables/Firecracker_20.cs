/*
 * Pack of 20 that passes its sprite name and 20 to Firecracker and sets its name and inventory
 * type, keeping the inherited explode behavior.
 */
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    class Firecracker_20 : Firecracker
    {
        private static string _itemSpriteName = "firework_fireCracker20";

        public Firecracker_20()
            : base(_itemSpriteName, 20)
        {
            Name = "Pack of 20 Firecrackers";
            NewInventoryItemType = InventoryItemType.FIRECRACKER_20;
        }
    }
}
