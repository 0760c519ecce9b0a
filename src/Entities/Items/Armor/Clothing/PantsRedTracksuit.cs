/*
 * Defines the red tracksuit pants item. Static texture names for the icon and for each gender's
 * pelvis, thigh and lower leg go to PantsClothing in one base call, with the thigh and lower-leg
 * names each passed twice in adjacent slots. The constructor body then sets the inventory type and
 * sets _DrawSkinUnder to false.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsRedTracksuit : PantsClothing
    {
        private static string _itemTextureName = "pants_red_tracksuit";
        private static string _itemName = "Red Tracksuit Pants";

        /// <summary>
        /// Both the male and the female set name all three leg parts, and none of them is null.
        /// </summary>
        private static string _pelvisTextureName = "pants_red_tracksuit_pelvis";
        private static string _thighTextureName = "pants_red_tracksuit_upperleg";
        private static string _lowerLegTextureName = "pants_red_tracksuit_lowerleg";

        private static string _femalePelvisTextureName = "pants_red_tracksuit_pelvis_female";
        private static string _femaleThighTextureName = "pants_red_tracksuit_thigh_female";
        private static string _femaleLowerLegTextureName = "pants_red_tracksuit_lowerleg_female";

        private static InventoryItemType _itemType = InventoryItemType.PANTS_RED_TRACKSUIT;

        public PantsRedTracksuit()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
                  _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            NewInventoryItemType = _itemType;

            // This is set after the base constructor has already run, so it overrides any value
            // the base gave.
            _DrawSkinUnder = false;
        }
    }
}
