/*
 * Defines the gem boots as a BootArmor built from static constants: an inventory icon texture, a
 * foot texture with a female variant, and one lower-leg texture shared by front and back legs,
 * again with a female variant.
 */
using System.Runtime.Serialization;

namespace SignsOfLife.Entities.Items.Armor
{
    [DataContract(Name = "GemBoots", Namespace = "")]
    internal class GemBoots : BootArmor
    {
        private static string _itemName = "Gem Boots";
        private static InventoryItemType _itemType = InventoryItemType.GEM_BOOTS;
        private static string _itemTextureName = "jewel_boots";
        private static string _textureName = "jewel_foot";
        private static string _femaleTextureName = "jewel_boot_female";
        private static string _frontLowerlegTextureName = "jewel_lowerleg";
        private static string _backLowerlegTextureName = "jewel_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "jewel_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "jewel_lowerleg_female";

        /// <summary>
        /// The base constructor takes the icon, male and female foot textures, display name and
        /// four lower-leg textures in that order; the item type is assigned afterward.
        /// </summary>
        public GemBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName,
                _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
