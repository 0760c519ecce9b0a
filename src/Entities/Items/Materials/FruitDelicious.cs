/*
 * Stackable fruit built with fullnessRequired 0.25. When it is eaten, the base consume logic runs
 * first, and then one delicious seed, fetched by its unique ID string, goes into the eating
 * player's inventory.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitDelicious : Fruit
    {
        public FruitDelicious() : base("fruit_delicious", 0.25f)
        {
            Stackable = true;
            Name = "Delicious Fruit";
            NewInventoryItemType = InventoryItemType.FRUIT_DELICIOUS;
        }

        protected override void Consume()
        {
            base.Consume();
            InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.delicious_seed");
            _curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false);
        }
    }
}
