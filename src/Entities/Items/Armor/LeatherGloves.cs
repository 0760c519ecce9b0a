/*
 * Defines the Leather gloves through GloveArmor's eight-argument constructor, passing the item,
 * hand and name strings as literals. Both genders draw leather_glove on the hands, while the
 * forearms have separate female textures.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class LeatherGloves : GloveArmor
    {
        private const string ArmorPieceName = "Leather Gloves";
        private const InventoryItemType ItemType = InventoryItemType.LEATHER_GLOVES;

        private const string itemTextureName = "leather_gloves";
        private const string ItemAnimationTextureName = "leather_glove";
        private const string FemaleItemAnimationTextureName = "leather_glove";
        /// <summary>
        /// Only the forearm names come from fields; the other values reach the base as literals.
        /// </summary>
        private static string _frontLowerArmTextureName = "leather_forearm";
        private static string _backLowerArmTextureName = "leather_forearm";
        private static string _femaleFrontLowerArmTextureName = "leather_forearm_female";
        private static string _femaleBackLowerArmTextureName = "leather_forearm_female";

        public LeatherGloves()
            : base("leather_gloves", "leather_glove", "leather_glove", "Leather Gloves", _frontLowerArmTextureName,
                   _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            // Tags the instance as LEATHER_GLOVES.
            NewInventoryItemType = ItemType;
        }
    }
}
