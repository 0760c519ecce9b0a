/*
 * Stackable ground fruit built with fullnessRequired 0.25; eating it does only what the Fruit and
 * Consumable bases do.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitGround : Fruit
    {
        public FruitGround() : base("fruit_ground", 0.25f)
        {
            Stackable = true;
            Name = "Ground Fruit";
            NewInventoryItemType = InventoryItemType.FRUIT_GROUND;
        }        
    }
}
