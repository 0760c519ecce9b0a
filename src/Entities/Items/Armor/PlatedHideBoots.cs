/*
 * Declares plated hide boots. BootArmor gets the inventory icon (plated_hide_boots) separately
 * from the worn boot textures (plated_hide_boot and its female variant), then the display name and
 * four lower-leg textures, male front and back before female front and back.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatedHideBoots : BootArmor
    {
        private static string _itemName = "Plated Hide Boots";
        private static InventoryItemType _itemType = InventoryItemType.PLATED_HIDE_BOOTS;
        private static string _itemTextureName = "plated_hide_boots";
        private static string _textureName = "plated_hide_boot";
        private static string _femaleTextureName = "plated_hide_boot_female";
        private static string _frontLowerlegTextureName = "plated_hide_lowerleg";
        private static string _backLowerlegTextureName = "plated_hide_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "plated_hide_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "plated_hide_lowerleg_female";

        /// <summary>
        /// Each gender uses one lower-leg texture for both the front and the back leg.
        /// </summary>
        public PlatedHideBoots() : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
