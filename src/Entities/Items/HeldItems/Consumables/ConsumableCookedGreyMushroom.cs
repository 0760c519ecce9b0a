/*
 * Cooked Grey Mushroom is a stackable edible item that only sets its name, texture key, inventory
 * type and EAT action, and keeps the base Consumable effects.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableCookedGreyMushroom : Consumable
    {
        public ConsumableCookedGreyMushroom() : base("fungi_greymushroom_cooked", 0.3f)
        {
            Name = "Cooked Grey Mushroom";
            Category = "Consumable";
            Stackable = true;
            Description = "A cooked fungus.";

            NewInventoryItemType = InventoryItemType.COOKED_GREY_MUSHROOM;
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
