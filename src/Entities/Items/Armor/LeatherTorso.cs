/*
 * Defines the Leather torso. It takes bounds from ContentHandler.GetItemTextureBounds for
 * leather_torso and passes male and female neck, ribcage and stomach textures to TorsoArmor's
 * eight-argument constructor, then tags the inventory item type.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Player;
using Demina;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class LeatherTorso : TorsoArmor
    {
        private static string _armorPieceName = "Leather Torso";
        private static InventoryItemType _itemType = InventoryItemType.LEATHER_TORSO;

        private static string _itemTextureName = "leather_torso";
        private static string _neckTextureName = "leather_neck";
        private static string _ribcageTextureName = "leather_ribcage";
        private static string _stomachTextureName = "leather_stomach";
        private static string _femaleNeckTextureName = "leather_neck_female";
        private static string _femaleRibcageTextureName = "leather_ribcage_female";
        private static string _femaleStomachTextureName = "leather_stomach_female";

        /// <summary>
        /// Each female texture is matched by position with its male counterpart in the base
        /// argument list.
        /// </summary>
        public LeatherTorso() :
            base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
                 _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
