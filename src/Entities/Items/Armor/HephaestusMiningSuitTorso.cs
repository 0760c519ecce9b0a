/*
 * Defines the Hephaestus mining torso. Its bounds come from ContentHandler.GetItemTextureBounds
 * for the item texture, and TorsoArmor receives only the neck, ribcage and stomach textures
 * through the five-argument form, with no female set.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class HephaestusMiningSuitTorso : TorsoArmor
    {
        private static string _armorPieceName = "Hephaestus Mining Torso";
        private static InventoryItemType _itemType = InventoryItemType.HEPHAESTUS_MINING_SUIT_TORSO;

        private static string _itemTextureName = "mining_torso";
        private static string _torsoAnimationTextureName = "h_mining_torso";
        private static string _neckTextureName = "h_mining_neck";
        private static string _ribcageTextureName = "h_mining_ribcage";
        private static string _stomachTextureName = "h_mining_stomach";

        public HephaestusMiningSuitTorso() :
            base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
