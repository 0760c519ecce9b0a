/*
 * Bone boots: passes the icon texture, male and female boot textures, name and lower-leg textures
 * to BootArmor, with one lower-leg texture for front and back in each gender, then sets the item
 * type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Armor.Clothing;

namespace SignsOfLife.Entities.Items.Armor
{
    class BoneBoots : BootArmor
    {
        private static string _itemName = "Bone Boots";
        private static InventoryItemType _itemType = InventoryItemType.BONE_BOOTS;

        /// <summary>
        /// The icon texture is separate from the worn boot texture below.
        /// </summary>
        private static string _itemTextureName = "bone_boots";
        private static string _textureName = "bone_boot";
        private static string _femaleTextureName = "bone_boot_female";
        private static string _frontLowerlegTextureName = "bone_lowerleg";
        private static string _backLowerlegTextureName = "bone_lowerleg";

        private static string _femaleFrontLowerlegTextureName = "bone_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "bone_lowerleg_female";

        public BoneBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
