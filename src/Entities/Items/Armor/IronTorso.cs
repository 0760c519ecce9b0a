/*
 * Defines the Iron torso. It takes bounds from ContentHandler.GetItemTextureBounds for iron_torso
 * and passes male and female neck, ribcage and stomach textures to TorsoArmor's eight-argument
 * constructor.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class IronTorso : TorsoArmor
    {
        private static string _armorPieceName = "Iron Torso";
        private static InventoryItemType _itemType = InventoryItemType.IRON_TORSO;

        private static string _itemTextureName = "iron_torso";
        private static string _neckTextureName = "iron_neck";
        private static string _ribcageTextureName = "iron_ribcage";
        private static string _stomachTextureName = "iron_stomach";
        /// <summary>
        /// The female textures follow the male names with a _female suffix.
        /// </summary>
        private static string _femaleNeckTextureName = "iron_neck_female";
        private static string _femaleRibcageTextureName = "iron_ribcage_female";
        private static string _femaleStomachTextureName = "iron_stomach_female";

        public IronTorso() :
            base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
                 _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
