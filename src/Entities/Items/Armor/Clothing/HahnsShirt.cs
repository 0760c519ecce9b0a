/*
 * Defines a wearable shirt item by handing fixed texture names and a display name to ShirtClothing
 * and tagging the instance with its inventory type; drawing and equipping come from the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HahnsShirt : ShirtClothing
    {
        private static string _itemTextureName = "hahns_shirt";
        private static string _itemName = "Hahn's Shirt";

        
        /// <summary>
        /// Male body-part textures; the upper-arm and forearm names are each passed twice to the
        /// base constructor, so both arm positions it takes share one texture.
        /// </summary>
        private static string _neckTextureName = "chickenmancer_neck";
        private static string _ribcageTextureName = "chickenmancer_ribcage";
        private static string _stomachTextureName = "chickenmancer_stomach";
        private static string _upperArmTextureName = "chickenmancer_upperarm";
        private static string _forearmTextureName = "chickenmancer_forearm";

        /// <summary>
        /// Female counterparts, passed in the same order and with the same doubling of the arm
        /// names as the male set.
        /// </summary>
        private static string _femaleNeckTextureName = "shirt_black_leather_jacket_neck_female";
        private static string _femaleRibcageTextureName = "shirt_black_leather_jacket_ribcage_female";
        private static string _femaleStomachTextureName = "shirt_black_leather_jacket_stomach_female";
        private static string _femaleUpperArmTextureName = "shirt_black_leather_jacket_upperarm_female";
        private static string _femaleForearmTextureName = "shirt_black_leather_jacket_lowerarm_female";

        private static InventoryItemType _itemType = InventoryItemType.HAHNS_SHIRT;
        
        public HahnsShirt()
            : base(_itemTextureName, _itemName,
            _neckTextureName, _ribcageTextureName, _stomachTextureName,
            _upperArmTextureName, _forearmTextureName, _upperArmTextureName, _forearmTextureName,
            _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName, 
            _femaleUpperArmTextureName, _femaleForearmTextureName, _femaleUpperArmTextureName, _femaleForearmTextureName)
        {
            // Set after the base constructor has run, so the inventory type is in place once
            // construction completes.
            NewInventoryItemType = _itemType;
        }
    }
}
