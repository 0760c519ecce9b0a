/*
 * Declares platinum boots through the BootArmor overload without female textures: icon name, worn
 * boot texture, display name, then one lower-leg texture used for both front and back legs.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatinumBoots : BootArmor
    {
        private static string _itemName = "Platinum Boots";
        private static InventoryItemType _itemType = InventoryItemType.PLATINUM_BOOTS;
        private static string _itemTextureName = "platinum_boots";
        private static string _textureName = "platinum_boot";
        private static string _frontLowerlegTextureName = "platinum_lowerleg";
        private static string _backLowerlegTextureName = "platinum_lowerleg";

        public PlatinumBoots() : base(_itemTextureName, _textureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
