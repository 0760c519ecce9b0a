/*
 * Defines the orange jumpsuit pants item. Static texture names for the icon and for each gender's
 * pelvis, thigh and lower leg go to PantsClothing in one base call, with the thigh and lower-leg
 * names each passed twice in adjacent slots. The constructor body then sets the inventory type and
 * sets _DrawSkinUnder to false.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsOrangeJumpsuit : PantsClothing
    {
        /// <summary>
        /// These are static so the base(...) initializer may read them, since it cannot reach
        /// instance fields.
        /// </summary>
        private static string _itemTextureName = "pants_orange_jumpsuit";
        private static string _itemName = "Orange Jumpsuit Pants";

        private static string _pelvisTextureName = "pants_orange_jumpsuit_pelvis";
        private static string _thighTextureName = "pants_orange_jumpsuit_upperleg";
        private static string _lowerLegTextureName = "pants_orange_jumpsuit_lowerleg";

        private static string _femalePelvisTextureName = "pants_jumpsuitOrange_pelvis_female";
        private static string _femaleThighTextureName = "pants_jumpsuitOrange_thigh_female";
        private static string _femaleLowerLegTextureName = "pants_jumpsuitOrange_lowerleg_female";

        private static InventoryItemType _itemType = InventoryItemType.PANTS_ORANGE_JUMPSUIT;

        public PantsOrangeJumpsuit()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
                  _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            // This is assigned in the body, which runs after the base constructor, so the base
            // constructor cannot see this type.
            NewInventoryItemType = _itemType;

            _DrawSkinUnder = false;
        }
    }
}
