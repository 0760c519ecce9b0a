/*
 * Defines the Leather boots through BootArmor's eight-argument constructor, with separate male and
 * female boot and lower-leg textures, then tags the instance with its inventory item type.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class LeatherBoots : BootArmor
    {
        private static string _itemName = "Leather Boots";
        private static InventoryItemType _itemType = InventoryItemType.LEATHER_BOOTS;

        private static string _itemTextureName = "leather_boots";
        private static string _textureName = "leather_boot";
        private static string _femaleTextureName = "leather_boot_female";
        /// <summary>
        /// One lower-leg texture serves both the front and back leg, and the female pair shares
        /// another.
        /// </summary>
        private static string _frontLowerlegTextureName = "leather_lowerleg";
        private static string _backLowerlegTextureName = "leather_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "leather_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "leather_lowerleg_female";

        public LeatherBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName,
                  _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
