/*
 * Defines the gem gloves as a GloveArmor using static constants for the inventory icon, the hand
 * texture and its female variant, and a forearm texture shared by front and back arms with its own
 * female variant.
 */
using System.Runtime.Serialization;

namespace SignsOfLife.Entities.Items.Armor
{
    [DataContract(Name = "GemGloves", Namespace = "")]
    internal class GemGloves : GloveArmor
    {
        private static string _armorPieceName = "Gem Gloves";
        private static InventoryItemType _itemType = InventoryItemType.GEM_GLOVES;
        private static string _itemTextureName = "jewel_gloves";
        private static string _itemAnimationTextureName = "jewel_hand";
        private static string _femaleItemAnimationTextureName = "jewel_glove_female";
        private static string _frontLowerArmTextureName = "jewel_forearm";
        private static string _backLowerArmTextureName = "jewel_forearm";
        private static string _femaleFrontLowerArmTextureName = "jewel_forearm_female";
        private static string _femaleBackLowerArmTextureName = "jewel_forearm_female";

        /// <summary>
        /// Argument order matters: icon, hand, female hand, display name, then front, back, female
        /// front and female back forearm textures; the item type is set after the base constructor
        /// runs.
        /// </summary>
        public GemGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName,
                _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName,
                _femaleBackLowerArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
