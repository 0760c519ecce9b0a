/*
 * Cooked Short Mushroom is a stackable edible item defined only by its metadata and the EAT
 * action, and it keeps the inherited Consumable consume behaviour unchanged.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableCookedShortMushroom : Consumable
    {
        public ConsumableCookedShortMushroom() : base("fungi_mushroom_short_cooked", 0.3f)
        {
            Name = "Cooked Short Mushroom";
            Category = "Consumable";
            Stackable = true;
            Description = "A cooked fungus.";

            NewInventoryItemType = InventoryItemType.COOKED_SHORT_MUSHROOM;
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
