/*
 * Defines a potion item with a fixed category, name, description and empty-vessel inventory type;
 * its consume check always returns false, so it cannot be consumed.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Consumables.Potions
{
    class EmptyVessel : ConsumablePotion
    {
        public EmptyVessel() : base("vessel_standard_empty", 0)
        {
            Category = "Empty Vessel";
            Name = "Empty Tonic Vessel";
            Description = "Useless on its own, this convenient device can be filled with tonics.";
            NewInventoryItemType = InventoryItemType.VESSEL_EMPTY;
        }

        protected override bool CanConsume()
        {
            return false;
        }
    }
}
