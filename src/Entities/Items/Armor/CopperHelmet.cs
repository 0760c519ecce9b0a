/*
 * Copper helmet with separate male and female textures.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class CopperHelmet : HelmetArmor
    {
        private static string _itemName = "Copper Helmet";
        private static InventoryItemType _itemType = InventoryItemType.COPPER_HELMET;
        private static string _textureName = "copper_helmet";
        private static string _femaleTextureName = "copper_helmet_female";

        public CopperHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            base.NewInventoryItemType = _itemType;
            // Assigned in the body, these flags override the HelmetArmor constructor's values.
            // Like the bronze helmet, this helmet sets all three to true.
            _DrawSkinUnder = true;
            base.HidesHair = true;
            base.HidesFacialHair = true;
        }
    }
}
