/*
 * Stackable strawberry built with fullnessRequired 0.2. When it is eaten, the base consume logic
 * runs, then a new SeedStrawberry is built directly, not looked up by ID, and added to the
 * player's inventory.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitStrawberry : Fruit
    {
        public FruitStrawberry() : base("fruit_strawberry", 0.2f)
        {
            Stackable = true;
            Name = "Strawberry";
            NewInventoryItemType = InventoryItemType.FRUIT_STRAWBERRY;
            Description = "A small, sweet fruit.";
        }

        protected override void Consume()
        {
            base.Consume();
            _curPlayerEntity.GetInventory().AddItemAutoStackRandom(new SeedStrawberry(), false);
        }
    }
}
