/*
 * Bronze boots built with the full BootArmor constructor, so male and female feet and lower legs
 * each get their own textures. The inventory type is set after the base constructor.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class BronzeBoots : BootArmor
    {
        private static string _itemName = "Bronze Boots";
        private static InventoryItemType _itemType = InventoryItemType.BRONZE_BOOTS;
        private static string _itemTextureName = "bronze_boots";
        private static string _textureName = "bronze_foot";
        /// <summary>
        /// Female feet use this name on both sides, while male feet use "bronze_foot".
        /// </summary>
        private static string _femaleTextureName = "bronze_boot_female";
        private static string _frontLowerlegTextureName = "bronze_lowerleg";
        private static string _backLowerlegTextureName = "bronze_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "bronze_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "bronze_lowerleg_female";

        public BronzeBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
