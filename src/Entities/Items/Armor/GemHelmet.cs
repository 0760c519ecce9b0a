/*
 * Defines the gem helmet as a HelmetArmor with male and female textures that draws skin beneath it
 * and hides both hair and facial hair.
 */
using System.Runtime.Serialization;

namespace SignsOfLife.Entities.Items.Armor
{
    [DataContract(Name = "GemHelmet", Namespace = "")]
    internal class GemHelmet : HelmetArmor
    {
        private static string _itemName = "Gem Helmet";
        private static InventoryItemType _itemType = InventoryItemType.GEM_HELMET;
        private static string _textureName = "jewel_helmet";
        private static string _femaleTextureName = "jewel_helmet_female";

        /// <summary>
        /// The flags below are set after the base constructor runs, so they override anything
        /// HelmetArmor assigns to them.
        /// </summary>
        public GemHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            HidesHair = true;
            HidesFacialHair = true;
        }
    }
}
