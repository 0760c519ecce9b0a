/*
 * Stackable peach built with fullnessRequired 0.2, lower than the 0.25 most fruits use, and given
 * a description. When it is eaten, the base consume logic runs, then a peach seed, fetched by its
 * unique ID string, is added to the player's inventory.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitPeach : Fruit
    {
        public FruitPeach() : base("fruit_peach", 0.2f)
        {
            Stackable = true;
            Name = "Peach";
            NewInventoryItemType = InventoryItemType.FRUIT_PEACH;
            Description = "A small, sweet fruit with a skin that has shades of red, yellow and orange.";
        }

        protected override void Consume()
        {
            base.Consume();
            InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.peach_seed");
            _curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false);
        }                  
    }
}
