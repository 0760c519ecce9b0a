/*
 * Stackable blossom fruit built with fullnessRequired 0.25; eating it does only what the Fruit and
 * Consumable bases do.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitBlossom : Fruit
    {
        public FruitBlossom() : base("fruit_blossom", 0.25f)
        {
            Stackable = true;
            Name = "Blossom Fruit";
            NewInventoryItemType = InventoryItemType.FRUIT_BLOSSOM;
        }        
    }
}
