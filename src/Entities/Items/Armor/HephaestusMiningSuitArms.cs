/*
 * Defines the Hephaestus mining arms through ArmArmor's four-argument constructor. It gives one
 * upper-arm texture to both the front and back arm and passes no female textures.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class HephaestusMiningSuitArms : ArmArmor
    {
        private static string _itemName = "Hephaestus Mining Arms";
        private static InventoryItemType _itemType = InventoryItemType.HEPHAESTUS_MINING_SUIT_ARMS;

        private static string _textureName = "mining_arms";
        private static string _frontUpperArmTextureName = "h_mining_upperarm";
        private static string _backUpperArmTextureName = "h_mining_upperarm";

        public HephaestusMiningSuitArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
