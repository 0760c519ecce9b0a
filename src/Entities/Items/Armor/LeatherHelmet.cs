/*
 * Defines the Leather helmet with separate male and female cap textures. It draws skin underneath
 * and hides hair, but HidesFacialHair keeps its false default, so facial hair is not hidden.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class LeatherHelmet : HelmetArmor
    {
        private static string _itemName = "Leather Helmet";
        private static InventoryItemType _itemType = InventoryItemType.LEATHER_HELMET;

        private static string _textureName = "leather_cap";
        private static string _femaleTextureName = "leather_cap_female";

        public LeatherHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            HidesHair = true;
        }
    }
}
