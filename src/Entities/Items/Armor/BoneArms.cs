/*
 * Bone arm armor: hands its name, icon texture and upper-arm textures to ArmArmor, with one
 * texture shared by front and back arms for each gender, then sets its item type.
 */
using Demina;
using SignsOfLife.Entities.Player;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    class BoneArms : ArmArmor
    {
        private static string _itemName = "Bone Arms";
        private static InventoryItemType _itemType = InventoryItemType.BONE_ARMS;

        private static string _textureName = "bone_arms";
        private static string _frontUpperArmTextureName = "bone_upperarm";
        private static string _backUpperArmTextureName = "bone_upperarm";

        private static string _femaleFrontUpperArmTextureName = "bone_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "bone_upperarm_female";

        /// <summary>
        /// The item type is set after the ArmArmor constructor has run.
        /// </summary>
        public BoneArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
