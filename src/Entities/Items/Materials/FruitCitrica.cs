/*
 * Stackable citrica fruit built with fullnessRequired 0.25; eating it adds nothing beyond the base
 * consume logic.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitCitrica : Fruit
    {
        public FruitCitrica() : base("fruit_citrica", 0.25f)
        {
            Stackable = true;
            Name = "Citrica Fruit";
            NewInventoryItemType = InventoryItemType.FRUIT_CITRICA;
        }
    }
}
