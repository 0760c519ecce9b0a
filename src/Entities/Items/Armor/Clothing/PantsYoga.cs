/*
 * Defines the yoga pants item. Static texture names for the icon and for each gender's pelvis,
 * thigh and lower leg go to PantsClothing in one base call, with the thigh and lower-leg names
 * each passed twice in adjacent slots. The constructor body then sets the inventory type and sets
 * _DrawSkinUnder to false.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsYoga : PantsClothing
    {
        /// <summary>
        /// These are static because the base(...) initializer can read only static members.
        /// </summary>
        private static string _itemTextureName = "pants_yoga";
        private static string _itemName = "Yoga Pants";

        private static string _pelvisTextureName = "pants_yogapants_pelvis";
        private static string _thighTextureName = "pants_yogapants_upperleg";
        private static string _lowerLegTextureName = "pants_yogapants_lowerleg";

        private static string _femalePelvisTextureName = "pants_yogapants_pelvis_female";
        private static string _femaleThighTextureName = "pants_yogapants_thigh_female";
        private static string _femaleLowerLegTextureName = "pants_yogapants_lowerleg_female";

        private static InventoryItemType _itemType = InventoryItemType.PANTS_YOGA;

        public PantsYoga()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
                  _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            NewInventoryItemType = _itemType;

            _DrawSkinUnder = false;
        }
    }
}
