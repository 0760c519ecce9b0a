/*
 * Bone leg armor: passes an icon texture, the name, and pelvis and thigh textures for each gender
 * to LegArmor, with one thigh texture for front and back, then sets its item type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.UI.Containers;
using SignsOfLife.Entities.NPCs.Aliens;

namespace SignsOfLife.Entities.Items.Armor
{
    class BoneLegs : LegArmor
    {
        private static string _itemName = "Bone Legs";
        private static InventoryItemType _itemType = InventoryItemType.BONE_LEGS;

        /// <summary>
        /// Icon texture, separate from the worn pelvis and thigh pieces.
        /// </summary>
        private static string _itemTextureName = "bone_legs";
        private static string _pelvisTextureName = "bone_pelvis";
        private static string _frontUpperlegTextureName = "bone_thigh";
        private static string _backUpperlegTextureName = "bone_thigh";

        private static string _femalePelvisTextureName = "bone_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "bone_thigh_female";
        private static string _femaleBackUpperlegTextureName = "bone_thigh_female";

        public BoneLegs()
            : base(_itemTextureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
