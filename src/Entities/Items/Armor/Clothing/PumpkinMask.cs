/*
 * Defines the pumpkin mask hat. It passes its texture name and display name to HatClothing, sets
 * its inventory type, and sets both HidesHair and HidesFacialHair.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PumpkinMask : HatClothing
    {
        private static string _itemName = "Pumpkin Mask";
        private static string _hatTextureName = "pumpkin_mask";

        private static InventoryItemType _itemType = InventoryItemType.PUMPKIN_MASK;

        public PumpkinMask()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;

            HidesHair = true;
            HidesFacialHair = true;
        }
    }
}
