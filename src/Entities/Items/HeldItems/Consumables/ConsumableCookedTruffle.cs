/*
 * Cooked Truffle is a stackable edible item that supplies only descriptive metadata, its inventory
 * type and the EAT action, and leaves consumption to the base Consumable.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableCookedTruffle : Consumable
    {
        public ConsumableCookedTruffle() : base("fungi_truffle_cooked", 0.3f)
        {
            Name = "Cooked Truffle";
            Category = "Consumable";
            Stackable = true;
            Description = "A cooked fungus.";

            NewInventoryItemType = InventoryItemType.COOKED_TRUFFLE;
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
