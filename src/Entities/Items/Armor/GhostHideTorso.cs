/*
 * Defines the Ghost Hide torso: it takes bounds from ContentHandler.GetItemTextureBounds for the
 * item texture and passes neck, ribcage and stomach textures, male and female, to TorsoArmor.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class GhostHideTorso : TorsoArmor
    {
        public GhostHideTorso() :
            base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
                 _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }

        /// <summary>
        /// These static fields are declared after the constructor but are still initialized before
        /// the constructor reads them, so the base call receives their values and never null.
        /// </summary>
        private static string _armorPieceName = "Ghost Hide Torso";
        private static InventoryItemType _itemType = InventoryItemType.GHOST_HIDE_TORSO;

        private static string _itemTextureName = "ghost_hide_torso";
        private static string _neckTextureName = "ghost_hide_neck";
        private static string _ribcageTextureName = "ghost_hide_ribcage";
        private static string _stomachTextureName = "ghost_hide_stomach";
        private static string _femaleNeckTextureName = "ghost_hide_neck_female";
        private static string _femaleRibcageTextureName = "ghost_hide_ribcage_female";
        private static string _femaleStomachTextureName = "ghost_hide_stomach_female";
    }
}
