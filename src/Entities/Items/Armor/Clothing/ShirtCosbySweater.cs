/*
 * Defines a sweater shirt item. Static texture names for the icon and for each gender's neck,
 * ribcage, stomach, upper arm and forearm go to the sixteen-argument ShirtClothing constructor,
 * which stores male and female names separately. The constructor body then sets the inventory
 * type.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class ShirtCosbySweater : ShirtClothing
    {
        /// <summary>
        /// These are static because the base(...) initializer may read only static members.
        /// </summary>
        private static string _itemTextureName = "shirt_cosby_sweater";
        private static string _itemName = "A Great Sweater";

        private static string _neckTextureName = "shirt_cosby_sweater_neck";
        private static string _ribcageTextureName = "shirt_cosby_sweater_ribcage";
        private static string _stomachTextureName = "shirt_cosby_sweater_stomach";
        private static string _upperArmTextureName = "shirt_cosby_sweater_upperarm";
        private static string _forearmTextureName = "shirt_cosby_sweater_lowerarm";

        private static string _femaleNeckTextureName = "shirt_cosby_sweater_neck_female";
        private static string _femaleRibcageTextureName = "shirt_cosby_sweater_ribcage_female";
        private static string _femaleStomachTextureName = "shirt_cosby_sweater_stomach_female";
        private static string _femaleUpperArmTextureName = "shirt_cosby_sweater_upperarm_female";
        private static string _femaleForearmTextureName = "shirt_cosby_sweater_forearm_female";

        private static InventoryItemType _itemType = InventoryItemType.SHIRT_COSBY_SWEATER;

        /// <summary>
        /// The upper-arm and forearm names each fill both the back and the front arm slots, so for
        /// each gender both arms share one pair of textures.
        /// </summary>
        public ShirtCosbySweater()
            : base(_itemTextureName, _itemName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
                  _upperArmTextureName, _forearmTextureName, _upperArmTextureName, _forearmTextureName,
                  _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName,
                  _femaleUpperArmTextureName, _femaleForearmTextureName, _femaleUpperArmTextureName, _femaleForearmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
