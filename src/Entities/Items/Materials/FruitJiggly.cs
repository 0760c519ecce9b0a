/*
 * Stackable jiggly fruit built with fullnessRequired 0.25. When it is eaten, the base consume
 * logic runs, then a jiggly seed, fetched by its unique ID string, is added to the player's
 * inventory.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitJiggly : Fruit
    {
        public FruitJiggly() : base("fruit_jiggly", 0.25f)
        {
            Stackable = true;
            Name = "Jiggly Fruit";
            NewInventoryItemType = InventoryItemType.FRUIT_JIGGLY;
        }

        protected override void Consume()
        {
            base.Consume();
            InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.jiggly_seed");
            _curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false);
        }
    }
}
