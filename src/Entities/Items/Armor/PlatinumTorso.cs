/*
 * Declares the platinum torso: the platinum_torso icon bounds are looked up through ContentHandler
 * inside the base call, and only male neck, ribcage and stomach textures are passed, so TorsoArmor
 * receives no female variants for this piece.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatinumTorso : TorsoArmor
    {
        private static string _armorPieceName = "Platinum Torso";
        private static InventoryItemType _itemType = InventoryItemType.PLATINUM_TORSO;
        private static string _itemTextureName = "platinum_torso";
        private static string _neckTextureName = "platinum_neck";
        private static string _ribcageTextureName = "platinum_ribcage";
        private static string _stomachTextureName = "platinum_stomach";

        public PlatinumTorso()
            : base(
                ContentHandler.GetItemTextureBounds(_itemTextureName),
                _armorPieceName,
                _neckTextureName,
                _ribcageTextureName,
                _stomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
