/*
 * Decorative dispenser furniture that configures only its sprite-sheet entry, display text and
 * inventory type, with no dispensing logic.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class JuiceDispenserFruitPunch : FurnitureItem
    {
        public JuiceDispenserFruitPunch() : base("juice_dispenser_fruitPunch")
        {
            Name = "Fruit Punch Dispenser";
            Description = "A dispenser for fruit punch.";
            NewInventoryItemType = InventoryItemType.DISPENSER_JUICE_FRUIT_PUNCH;
        }
    }
}
