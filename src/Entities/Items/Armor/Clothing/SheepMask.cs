/*
 * Defines the sheep mask hat. It passes its texture and display name to HatClothing, sets its
 * inventory type and sets HidesHair; unlike PumpkinMask it leaves HidesFacialHair untouched.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class SheepMask : HatClothing
    {
        private static string _itemName = "Sheep Mask";
        private static string _hatTextureName = "sheep_mask_test";

        private static InventoryItemType _itemType = InventoryItemType.HAT_SHEEP_MASK;

        public SheepMask()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;

            HidesHair = true;
        }
    }
}
