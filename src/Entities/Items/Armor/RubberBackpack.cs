/*
 * Rubber back armor, built from a texture name and a display name and tagged with its inventory
 * item type.
 */
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor
{
    class RubberBackpack : BackArmor
    {
        public RubberBackpack()
            : base(_textureName, _itemName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Rubber Backpack";
        private static string _textureName = "rubber_back";
        private static InventoryItemType _itemType = InventoryItemType.RUBBER_BACKPACK;
    }
}
