/*
 * Defines the brown leather jacket shirt item. Static texture names for the icon and for each
 * gender's neck, ribcage, stomach, upper arm and forearm go to the sixteen-argument ShirtClothing
 * constructor, which stores male and female sets separately. The constructor body then sets the
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class ShirtBrownLeatherJacket : ShirtClothing
    {
        /// <summary>
        /// These are static so that the base(...) initializer is able to read them.
        /// </summary>
        private static string _itemTextureName = "shirt_leather_jacket";
        private static string _itemName = "Brown Leather Jacket";

        private static string _neckTextureName = "shirt_leather_jacket_neck";
        private static string _ribcageTextureName = "shirt_leather_jacket_ribcage";
        private static string _stomachTextureName = "shirt_leather_jacket_stomach";
        private static string _upperArmTextureName = "shirt_leather_jacket_upperarm";
        private static string _forearmTextureName = "shirt_leather_jacket_lowerarm";

        private static string _femaleNeckTextureName = "shirt_leather_jacket_neck_female";
        private static string _femaleRibcageTextureName = "shirt_leather_jacket_ribcage_female";
        private static string _femaleStomachTextureName = "shirt_leather_jacket_stomach_female";
        private static string _femaleUpperArmTextureName = "shirt_leather_jacket_upperarm_female";
        private static string _femaleForearmTextureName = "shirt_leather_jacket_forearm_female";

        private static InventoryItemType _itemType = InventoryItemType.SHIRT_BROWN_LEATHER_JACKET;

        /// <summary>
        /// The single upper-arm and forearm names are each passed for both the back and the front
        /// arm. For each gender, both arms therefore get the same textures.
        /// </summary>
        public ShirtBrownLeatherJacket()
            : base(_itemTextureName, _itemName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
                  _upperArmTextureName, _forearmTextureName, _upperArmTextureName, _forearmTextureName,
                  _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName,
                  _femaleUpperArmTextureName, _femaleForearmTextureName, _femaleUpperArmTextureName, _femaleForearmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
