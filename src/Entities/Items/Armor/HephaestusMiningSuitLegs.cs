/*
 * Defines the Hephaestus mining legs through LegArmor's five-argument constructor. It uses one
 * pelvis texture and one thigh texture, shared by the front and back legs, and passes no female
 * textures.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class HephaestusMiningSuitLegs : LegArmor
    {
        private static string _itemName = "Hephaestus Mining Legs";
        private static InventoryItemType _itemType = InventoryItemType.HEPHAESTUS_MINING_SUIT_LEGS;

        private static string _textureName = "mining_legs";
        private static string _pelvisTextureName = "h_mining_pelvis";
        private static string _frontUpperlegTextureName = "h_mining_thigh";
        private static string _backUpperlegTextureName = "h_mining_thigh";

        public HephaestusMiningSuitLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName,
                   _backUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
