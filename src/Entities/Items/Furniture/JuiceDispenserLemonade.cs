/*
 * A non-interactive dispenser furniture item that only sets its sheet entry, name, description and
 * inventory item type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class JuiceDispenserLemonade : FurnitureItem
    {
        public JuiceDispenserLemonade() : base("juice_dispenser_lemonade")
        {
            Name = "Lemonade Dispenser";
            Description = "A dispenser for lemonade.";
            NewInventoryItemType = InventoryItemType.DISPENSER_JUICE_LEMONADE;
        }
    }
}
