/*
 * Defines the Hephaestus mining helmet with HelmetArmor's two-argument constructor, so one texture
 * serves both genders. It draws skin under the helmet and hides hair and facial hair.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class HephaestusMiningSuitHelmet : HelmetArmor
    {
        private static string _itemName = "Hephaestus Mining Helmet";
        private static InventoryItemType _itemType = InventoryItemType.HEPHAESTUS_MINING_SUIT_HELMET;

        private static string _textureName = "h_mining_helmet";

        public HephaestusMiningSuitHelmet()
            : base(_textureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            HidesHair = true;
            HidesFacialHair = true;
        }
    }
}
