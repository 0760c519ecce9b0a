/*
 * Stackable sweet fruit built with fullnessRequired 0.25. When it is eaten, the base consume logic
 * runs, then a sweety seed, fetched by its unique ID string, is added to the player's inventory.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitSweety : Fruit
    {
        public FruitSweety() : base("fruit_sweety", 0.25f)
        {
            Stackable = true;
            Name = "Sweet Fruit";
            NewInventoryItemType = InventoryItemType.FRUIT_SWEETY;
        }

        protected override void Consume()
        {
            base.Consume();
            InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.sweety_seed");
            _curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false);
        }
    }
}
