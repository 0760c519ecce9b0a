/*
 * Defines the Hephaestus mining gloves through GloveArmor's five-argument constructor, which
 * copies the male names into the female fields. Every character therefore draws h_mining_glove on
 * the hands and h_mining_forearm on both forearms, whatever its gender.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class HephaestusMiningSuitGloves : GloveArmor
    {
        private static string _armorPieceName = "Hephaestus Mining Gloves";
        private static InventoryItemType _itemType = InventoryItemType.HEPHAESTUS_MINING_SUIT_GLOVES;

        private static string _itemTextureName = "mining_gloves";
        private static string _itemAnimationTextureName = "h_mining_glove";
        private static string _frontLowerArmTextureName = "h_mining_forearm";
        private static string _backLowerArmTextureName = "h_mining_forearm";

        public HephaestusMiningSuitGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName,
                   _backLowerArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
