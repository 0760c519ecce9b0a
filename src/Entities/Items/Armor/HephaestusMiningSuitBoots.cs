/*
 * Defines the Hephaestus mining boots through BootArmor's five-argument constructor, which takes
 * no female textures. One boot texture is used, and one lower-leg texture serves both the front
 * and back leg.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class HephaestusMiningSuitBoots : BootArmor
    {
        private static string _itemName = "Hephaestus Mining Boots";
        private static InventoryItemType _itemType = InventoryItemType.HEPHAESTUS_MINING_SUIT_BOOTS;
        
        private static string _itemTextureName = "mining_boots";
        private static string _textureName = "h_mining_boot";
        private static string _frontLowerlegTextureName = "h_mining_lowerleg";
        private static string _backLowerlegTextureName = "h_mining_lowerleg";

        public HephaestusMiningSuitBoots()
            : base(_itemTextureName, _textureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
