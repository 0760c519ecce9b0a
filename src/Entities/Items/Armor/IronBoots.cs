/*
 * Defines the Iron boots through BootArmor's eight-argument constructor, with separate male and
 * female boot and lower-leg textures, then tags the instance with its inventory item type.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class IronBoots : BootArmor
    {
        private static string _itemName = "Iron Boots";
        private static InventoryItemType _itemType = InventoryItemType.IRON_BOOTS;

        private static string _itemTextureName = "iron_boots";
        private static string _textureName = "iron_boot";
        private static string _femaleTextureName = "iron_boot_female";
        /// <summary>
        /// The front and back lower legs share one texture, and the female lower legs share
        /// another.
        /// </summary>
        private static string _frontLowerlegTextureName = "iron_lowerleg";
        private static string _backLowerlegTextureName = "iron_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "iron_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "iron_lowerleg_female";

        public IronBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName,
                  _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
