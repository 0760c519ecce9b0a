/*
 * Defines the long-sleeve brown shirt item. Static texture names for the icon and for each
 * gender's neck, ribcage, stomach, upper arm and forearm go to the sixteen-argument ShirtClothing
 * constructor, which keeps male and female sets apart. The constructor body then sets the
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class ShirtBrownLongSleeve : ShirtClothing
    {
        /// <summary>
        /// These are static because a base(...) initializer cannot reach instance fields.
        /// </summary>
        private static string _itemTextureName = "shirt_brown_long";
        private static string _itemName = "Long Sleeve Brown Shirt";

        private static string _neckTextureName = "shirt_long_brown_neck";
        private static string _ribcageTextureName = "shirt_long_brown_ribcage";
        private static string _stomachTextureName = "shirt_long_brown_stomach";
        private static string _upperArmTextureName = "shirt_long_brown_upperarm";
        private static string _forearmTextureName = "shirt_long_brown_lowerarm";

        private static string _femaleNeckTextureName = "shirt_long_brown_neck_female";
        private static string _femaleRibcageTextureName = "shirt_long_brown_ribcage_female";
        private static string _femaleStomachTextureName = "shirt_long_brown_stomach_female";
        private static string _femaleUpperArmTextureName = "shirt_long_brown_upperarm_female";
        private static string _femaleForearmTextureName = "shirt_long_brown_lowerarm_female";

        private static InventoryItemType _itemType = InventoryItemType.SHIRT_BROWN_LONG_SLEEVE;

        /// <summary>
        /// The upper-arm and forearm names fill both the back and the front arm slots, so each
        /// gender's two arms share one pair of textures.
        /// </summary>
        public ShirtBrownLongSleeve()
            : base(_itemTextureName, _itemName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
                  _upperArmTextureName, _forearmTextureName, _upperArmTextureName, _forearmTextureName,
                  _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName,
                  _femaleUpperArmTextureName, _femaleForearmTextureName, _femaleUpperArmTextureName, _femaleForearmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
