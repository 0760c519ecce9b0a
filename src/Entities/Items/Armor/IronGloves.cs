/*
 * Defines the Iron gloves through GloveArmor's eight-argument constructor, with gendered hand and
 * forearm textures, and tags the inventory item type.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class IronGloves : GloveArmor
    {
        private static string _armorPieceName = "Iron Gloves";
        private static InventoryItemType _itemType = InventoryItemType.IRON_GLOVES;

        private static string _itemTextureName = "iron_gloves";
        /// <summary>
        /// The male hand texture is iron_hand, and GloveArmor draws it on both hand bones for male
        /// characters. Female characters get iron_glove_female instead.
        /// </summary>
        private static string _itemAnimationTextureName = "iron_hand";
        private static string _femaleItemAnimationTextureName = "iron_glove_female";
        private static string _frontLowerArmTextureName = "iron_forearm";
        private static string _backLowerArmTextureName = "iron_forearm";
        private static string _femaleFrontLowerArmTextureName = "iron_forearm_female";
        private static string _femaleBackLowerArmTextureName = "iron_forearm_female";

        public IronGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName,
                   _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
