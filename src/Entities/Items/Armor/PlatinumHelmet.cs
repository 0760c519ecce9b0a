/*
 * Declares the platinum helmet with one texture for all players; unlike the other helmets here,
 * its constructor sets no hair or skin flags.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatinumHelmet : HelmetArmor
    {
        private static string _itemName = "Platinum Helmet";
        private static InventoryItemType _itemType = InventoryItemType.PLATINUM_HELMET;
        private static string _textureName = "platinum_helmet";

        public PlatinumHelmet() : base(_textureName, _itemName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
