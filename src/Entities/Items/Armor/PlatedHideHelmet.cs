/*
 * Declares the plated hide helmet, drawn with a cap texture for male players and a separate helmet
 * texture for female ones; the constructor also sets _DrawSkinUnder and HidesHair.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatedHideHelmet : HelmetArmor
    {
        private static string _itemName = "Plated Hide Helmet";
        private static InventoryItemType _itemType = InventoryItemType.PLATED_HIDE_HELMET;
        private static string _textureName = "plated_hide_cap";
        private static string _femaleTextureName = "plated_hide_helmet_female";

        public PlatedHideHelmet() : base(_textureName, _femaleTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            HidesHair = true;
        }
    }
}
