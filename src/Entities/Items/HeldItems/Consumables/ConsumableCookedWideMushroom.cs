/*
 * Cooked Wide Mushroom is a stackable edible consumable that only sets metadata, its inventory
 * type and the EAT action, and keeps the base consume behaviour.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableCookedWideMushroom : Consumable
    {
        public ConsumableCookedWideMushroom() : base("fungi_mushroom_wide_cooked", 0.3f)
        {
            Name = "Cooked Wide Mushroom";
            Category = "Consumable";
            Stackable = true;
            Description = "A cooked fungus.";

            NewInventoryItemType = InventoryItemType.COOKED_WIDE_MUSHROOM;
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
