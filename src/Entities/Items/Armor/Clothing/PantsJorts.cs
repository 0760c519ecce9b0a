/*
 * Defines the Jorts pants item. Static texture names for the inventory icon and for each gender's
 * pelvis, thigh and lower leg go to PantsClothing in one base call, with the thigh and lower-leg
 * names each passed twice in adjacent slots. The constructor body then sets the inventory type.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsJorts : PantsClothing
    {
        /// <summary>
        /// These are static because a base(...) initializer can read only static members, not
        /// instance fields.
        /// </summary>
        private static string _itemTextureName = "shorts_jorts";
        private static string _itemName = "Jorts";

        private static string _pelvisTextureName = "pants_jorts_pelvis";
        private static string _thighTextureName = "pants_jorts_upperleg";
        /// <summary>
        /// This is null for both genders, so these pants supply no lower-leg texture name at all.
        /// </summary>
        private static string _lowerLegTextureName = null;

        private static string _femalePelvisTextureName = "pants_jorts_pelvis_female";
        private static string _femaleThighTextureName = "pants_jorts_thigh_female";
        private static string _femaleLowerLegTextureName = null;

        private static InventoryItemType _itemType = InventoryItemType.PANTS_JORTS;

        public PantsJorts()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
                  _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            // _DrawSkinUnder is never assigned here, so it keeps whatever value the base leaves.
            NewInventoryItemType = _itemType;
        }
    }
}
