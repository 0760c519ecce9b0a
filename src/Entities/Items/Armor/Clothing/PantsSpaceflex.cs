/*
 * Defines the Spaceflex pants item. Static texture names for the icon and for each gender's
 * pelvis, thigh and lower leg go to PantsClothing in one base call, with the thigh and lower-leg
 * names each passed twice in adjacent slots. The constructor body then sets only the inventory
 * type.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsSpaceflex : PantsClothing
    {
        /// <summary>
        /// These are static so the base(...) initializer may read them, since instance fields
        /// aren't reachable there.
        /// </summary>
        private static string _itemTextureName = "pants_spaceflex";
        private static string _itemName = "Spaceflex Pants";

        private static string _pelvisTextureName = "pants_spaceflex_pelvis";
        private static string _thighTextureName = "pants_spaceflex_upperleg";
        private static string _lowerLegTextureName = "pants_spaceflex_lowerleg";

        private static string _femalePelvisTextureName = "pants_spaceflex_pelvis_female";
        private static string _femaleThighTextureName = "pants_spaceflex_thigh_female";
        private static string _femaleLowerLegTextureName = "pants_spaceflex_lowerleg_female";

        private static InventoryItemType _itemType = InventoryItemType.PANTS_SPACEFLEX;

        public PantsSpaceflex()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
                  _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            // Unlike most pants in this set, _DrawSkinUnder is not assigned here, so it keeps the
            // value the base leaves.
            NewInventoryItemType = _itemType;
        }
    }
}
