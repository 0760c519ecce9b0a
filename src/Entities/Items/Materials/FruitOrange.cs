/*
 * Stackable orange fruit built with fullnessRequired 0.25. When it is eaten, the base consume
 * logic runs, then an orange seed, fetched by its unique ID string, is added to the player's
 * inventory.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitOrange : Fruit
    {
        public FruitOrange() : base("fruit_orange", 0.25f)
        {
            Stackable = true;
            Name = "Orange Fruit";
            NewInventoryItemType = InventoryItemType.FRUIT_ORANGE;
        }

        protected override void Consume()
        {
            base.Consume();
            InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.orange_seed");
            _curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false);
        }
    }
}
