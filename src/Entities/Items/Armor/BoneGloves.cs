/*
 * Bone gloves: passes an icon texture, male and female hand textures, the piece name and forearm
 * textures to GloveArmor, sharing one forearm texture between front and back for each gender, then
 * sets the item type.
 */
using Demina;
using SignsOfLife.Entities.Player;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    class BoneGloves : GloveArmor
    {
        private static string _armorPieceName = "Bone Gloves";
        private static InventoryItemType _itemType = InventoryItemType.BONE_GLOVES;

        private static string _itemTextureName = "bone_gloves";
        /// <summary>
        /// Male and female worn textures are given separately from the icon texture above.
        /// </summary>
        private static string _itemAnimationTextureName = "bone_hand";
        private static string _femaleItemAnimationTextureName = "bone_glove_female";
        private static string _frontLowerArmTextureName = "bone_forearm";
        private static string _backLowerArmTextureName = "bone_forearm";

        private static string _femaleFrontLowerArmTextureName = "bone_forearm_female";
        private static string _femaleBackLowerArmTextureName = "bone_forearm_female";

        public BoneGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
