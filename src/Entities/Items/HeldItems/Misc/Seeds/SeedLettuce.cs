using SignsOfLife.Entities.Items.Consumables;

namespace SignsOfLife.Entities.Items.HeldItems.Misc.Seeds
{
    /// <summary>
    /// Grows into a head of lettuce where it takes root (see Seed.GetItemPlantItemFromSeed).
    /// </summary>
    class SeedLettuce : Seed
    {
        public SeedLettuce() : base("seed_lettuce")
        {
            Name = "Lettuce Seed";
            Description = "A tiny seed that will grow into a head of lettuce if planted in the ground. Requires bare dirt (no grass) to be planted.";
            NewInventoryItemType = InventoryItemType.SEED_LETTUCE;
        }
    }
}
