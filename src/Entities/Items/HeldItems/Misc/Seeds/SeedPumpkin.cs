/*
 * Defines the pumpkin seed item: a Seed made from its sprite name, with its name, planting text
 * and inventory type set.
 */
using SignsOfLife.Entities.Items.Consumables;

namespace SignsOfLife.Entities.Items.HeldItems.Misc.Seeds
{
    class SeedPumpkin : Seed
    {
        public SeedPumpkin() : base("seed_pumpkin")
        {
            Name = "Pumpkin Seed";
            Description = "A flat white seed that will grow into a pumpkin vine if planted in the ground. Requires bare dirt (no grass) to be planted.";
            NewInventoryItemType = InventoryItemType.SEED_PUMPKIN;
        }
    }
}
