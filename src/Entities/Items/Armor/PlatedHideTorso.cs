/*
 * Declares the plated hide torso. TorsoArmor takes icon bounds rather than an icon name, so the
 * plated_hide_torso bounds come from ContentHandler; the remaining arguments are the display name
 * and the neck, ribcage and stomach textures, male then female.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatedHideTorso : TorsoArmor
    {
        private static string _armorPieceName = "Plated Hide Torso";
        private static InventoryItemType _itemType = InventoryItemType.PLATED_HIDE_TORSO;
        private static string _itemTextureName = "plated_hide_torso";
        private static string _neckTextureName = "plated_hide_neck";
        private static string _ribcageTextureName = "plated_hide_ribcage";
        private static string _stomachTextureName = "plated_hide_stomach";
        private static string _femaleNeckTextureName = "plated_hide_neck_female";
        private static string _femaleRibcageTextureName = "plated_hide_ribcage_female";
        private static string _femaleStomachTextureName = "plated_hide_stomach_female";

        public PlatedHideTorso()
            : base(
                ContentHandler.GetItemTextureBounds(_itemTextureName),
                _armorPieceName,
                _neckTextureName,
                _ribcageTextureName,
                _stomachTextureName,
                _femaleNeckTextureName,
                _femaleRibcageTextureName,
                _femaleStomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
