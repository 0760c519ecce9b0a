/*
 * Copper boots built with the full BootArmor constructor, so each gender has its own foot and
 * lower-leg textures. The inventory type is set after the base constructor.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class CopperBoots : BootArmor
    {
        private static string _itemName = "Copper Boots";
        private static InventoryItemType _itemType = InventoryItemType.COPPER_BOOTS;
        private static string _itemTextureName = "copper_boots";
        /// <summary>
        /// Male wearers draw "copper_boot" on both the front and back foot bones, and female
        /// wearers draw "copper_boot_female".
        /// </summary>
        private static string _textureName = "copper_boot";
        private static string _femaleTextureName = "copper_boot_female";
        private static string _frontLowerlegTextureName = "copper_lowerleg";
        private static string _backLowerlegTextureName = "copper_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "copper_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "copper_lowerleg_female";

        public CopperBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
