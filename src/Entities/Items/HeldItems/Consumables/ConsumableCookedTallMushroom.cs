/*
 * Cooked Tall Mushroom is a stackable edible consumable that configures only its name, texture
 * key, inventory type and EAT action, and inherits every consume effect.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableCookedTallMushroom : Consumable
    {
        public ConsumableCookedTallMushroom() : base("fungi_mushroom_cooked", 0.3f)
        {
            Name = "Cooked Tall Mushroom";
           Category = "Consumable";
            Stackable = true;
            Description = "A cooked fungus.";

            NewInventoryItemType = InventoryItemType.COOKED_TALL_MUSHROOM;
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
