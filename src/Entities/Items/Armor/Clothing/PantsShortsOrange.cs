/*
 * Defines the orange shorts item. Static texture names for the icon and for each gender's pelvis
 * and thigh go to PantsClothing in one base call, with the thigh and lower-leg slots each filled
 * twice in adjacent positions. The constructor body then sets the inventory type and sets
 * _DrawSkinUnder to false.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsShortsOrange : PantsClothing
    {
        private static string _itemTextureName = "shorts_orange";
        private static string _itemName = "Orange Shorts";

        private static string _pelvisTextureName = "pants_orangeshorts_pelvis";
        private static string _thighTextureName = "pants_orangeshorts_upperleg";
        /// <summary>
        /// This is null in both gender sets, so the shorts provide no lower-leg texture.
        /// </summary>
        private static string _lowerLegTextureName = null;

        private static string _femalePelvisTextureName = "pants_orangeshorts_pelvis_female";
        private static string _femaleThighTextureName = "pants_orangeshorts_thigh_female";
        private static string _femaleLowerLegTextureName = null;

        private static InventoryItemType _itemType = InventoryItemType.PANTS_SHORTS_ORANGE;

        public PantsShortsOrange()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
                  _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            NewInventoryItemType = _itemType;

            _DrawSkinUnder = false;
        }
    }
}
