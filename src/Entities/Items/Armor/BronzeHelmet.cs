/*
 * Bronze helmet with separate male and female textures.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class BronzeHelmet : HelmetArmor
    {
        private static string _itemName = "Bronze Helmet";
        private static InventoryItemType _itemType = InventoryItemType.BRONZE_HELMET;
        private static string _textureName = "bronze_head";
        private static string _femaleTextureName = "bronze_helmet_female";

        public BronzeHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            base.NewInventoryItemType = _itemType;
            // Set in the constructor body, these flags override whatever HelmetArmor's constructor
            // left in them. All three are true for this helmet.
            _DrawSkinUnder = true;
            base.HidesHair = true;
            base.HidesFacialHair = true;
        }
    }
}
