/*
 * Defines the Ghost Hide helmet with separate male and female head textures, and sets flags so
 * that skin is drawn under it and hair and facial hair are hidden.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class GhostHideHelmet : HelmetArmor
    {
        private static string _itemName = "Ghost Hide Helmet";
        private static InventoryItemType _itemType = InventoryItemType.GHOST_HIDE_HELMET;

        private static string _textureName = "ghost_hide_helmet";
        private static string _femaleTextureName = "ghost_hide_helmet_female";

        public GhostHideHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            HidesHair = true;
            HidesFacialHair = true;
        }
    }
}
