/*
 * Leg augmentation marked Augmented, drawn with steel pelvis and thigh textures and a separate
 * female set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.UI.Containers;
using Demina;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.Particles;
using SignsOfLife.Network;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor
{
    class Aug_JumpLegs : LegArmor
    {
        private static string _itemName = "Spring-Loaded Leg Augmentation";
        private static InventoryItemType _itemType = InventoryItemType.AUG_JUMP_LEGS;

        /// <summary>
        /// Passed first to LegArmor, in the position where BoneLegs passes its item texture name.
        /// </summary>
        private static string _textureName = "steel_legs";
        private static string _pelvisTextureName = "steel_pelvis";
        private static string _frontUpperlegTextureName = "steel_thigh";
        private static string _backUpperlegTextureName = "steel_thigh";

        private static string _femalePelvisTextureName = "steel_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "steel_thigh_female";
        private static string _femaleBackUpperlegTextureName = "steel_thigh_female";

        /// <summary>
        /// Front and back thighs use the same texture name, for male and female alike; the item
        /// type and Augmented flag are set after the LegArmor constructor has run.
        /// </summary>
        public Aug_JumpLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
            Augmented = true;
        }
    }
}
