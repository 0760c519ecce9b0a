/*
 * Boot augmentation with Augmented set, built on BootArmor with the steel boot textures and null
 * in the argument positions where BoneBoots passes its item and lower-leg texture names.
 */
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Armor.Clothing;

namespace SignsOfLife.Entities.Items.Armor
{
    class Aug_CushionedFeet : BootArmor
    {
        public Aug_CushionedFeet()
            : base(null, _textureName, _femaleTextureName, _itemName, null, null, null, null)
        {
            NewInventoryItemType = _itemType;
            Augmented = true;
        }

        private static string _itemName = "Impact Compensating Foot Augmentation";
        private static InventoryItemType _itemType = InventoryItemType.AUG_IMPACT_COMPESATION_FOOT;
        private static string _textureName = "steel_boot";
        private static string _femaleTextureName = "steel_boot_female";
    }
}
