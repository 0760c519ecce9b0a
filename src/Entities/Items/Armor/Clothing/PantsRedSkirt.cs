/*
 * Defines the red skirt item on top of PantsClothing. The icon and leg texture names go to the
 * base in one call, with thigh and lower leg passed twice each. The constructor body then sets the
 * inventory type and sets _DrawSkinUnder to true, the only item in this set that does.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsRedSkirt : PantsClothing
    {
        private static string _itemTextureName = "skirt_red";
        private static string _itemName = "Red Skirt";

        /// <summary>
        /// The male fields hold exactly the same names as the female ones, so both genders get
        /// identical textures. Neither gender gets a lower-leg texture.
        /// </summary>
        private static string _pelvisTextureName = "pants_skirtRed_pelvis_female";
        private static string _thighTextureName = "pants_skirtRed_thigh_female";
        private static string _lowerLegTextureName = null;

        private static string _femalePelvisTextureName = "pants_skirtRed_pelvis_female";
        private static string _femaleThighTextureName = "pants_skirtRed_thigh_female";
        private static string _femaleLowerLegTextureName = null;

        private static InventoryItemType _itemType = InventoryItemType.PANTS_SKIRT_RED;

        public PantsRedSkirt()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
                  _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            NewInventoryItemType = _itemType;

            _DrawSkinUnder = true;
        }
    }
}
