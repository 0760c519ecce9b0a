/*
 * Cooked Sporepod is a stackable edible item that sets metadata, inventory type and the EAT
 * action, reusing the short mushroom texture key and the base consume behaviour.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableCookedSporepod : Consumable
    {
        public ConsumableCookedSporepod() : base("fungi_mushroom_short_cooked", 0.3f)
        {
            Name = "Cooked Sporepod";
            Category = "Consumable";
            Stackable = true;
            Description = "A cooked fungus.";

            NewInventoryItemType = InventoryItemType.COOKED_SPOREPOD;
            _consumeAction = ConsumeAction.EAT;
        }
    }
}
