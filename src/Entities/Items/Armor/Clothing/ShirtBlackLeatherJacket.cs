/*
 * Defines the black leather jacket shirt item. Static texture names for the icon and for each
 * gender's neck, ribcage, stomach, upper arm and forearm go to the sixteen-argument ShirtClothing
 * constructor, which keeps separate male and female sets. The constructor body then sets the
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class ShirtBlackLeatherJacket : ShirtClothing
    {
        /// <summary>
        /// These are static because the base(...) initializer may read only static members, never
        /// instance fields.
        /// </summary>
        private static string _itemTextureName = "shirt_black_leather_jacket";
        private static string _itemName = "Black Leather Jacket";

        private static string _neckTextureName = "shirt_black_leather_jacket_neck";
        private static string _ribcageTextureName = "shirt_black_leather_jacket_ribcage";
        private static string _stomachTextureName = "shirt_black_leather_jacket_stomach";
        private static string _upperArmTextureName = "shirt_black_leather_jacket_upperarm";
        private static string _forearmTextureName = "shirt_black_leather_jacket_lowerarm";

        private static string _femaleNeckTextureName = "shirt_black_leather_jacket_neck_female";
        private static string _femaleRibcageTextureName = "shirt_black_leather_jacket_ribcage_female";
        private static string _femaleStomachTextureName = "shirt_black_leather_jacket_stomach_female";
        private static string _femaleUpperArmTextureName = "shirt_black_leather_jacket_upperarm_female";
        private static string _femaleForearmTextureName = "shirt_black_leather_jacket_lowerarm_female";

        private static InventoryItemType _itemType = InventoryItemType.SHIRT_BLACK_LEATHER_JACKET;

        /// <summary>
        /// The single upper-arm and forearm names fill both the back and the front arm slots for
        /// each gender. As a result, DrawBackArm and DrawFrontArm use the same textures for both
        /// arms.
        /// </summary>
        public ShirtBlackLeatherJacket()
            : base(_itemTextureName, _itemName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
                  _upperArmTextureName, _forearmTextureName, _upperArmTextureName, _forearmTextureName,
                  _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName,
                  _femaleUpperArmTextureName, _femaleForearmTextureName, _femaleUpperArmTextureName, _femaleForearmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
