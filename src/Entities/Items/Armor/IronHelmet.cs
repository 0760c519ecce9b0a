/*
 * Defines the Iron helmet with separate male and female textures. It draws skin under the helmet
 * and hides both hair and facial hair.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class IronHelmet : HelmetArmor
    {
        private static string _itemName = "Iron Helmet";
        private static InventoryItemType _itemType = InventoryItemType.IRON_HELMET;

        private static string _textureName = "iron_helmet";
        private static string _femaleTextureName = "iron_helmet_female";

        public IronHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            HidesHair = true;
            HidesFacialHair = true;
        }
    }
}
