namespace SignsOfLife.Entities.Items.Consumables
{
    /// <summary>
    /// Sown on bare dirt, it is used up turning the dirt's covering to grass.
    /// </summary>
    class SeedGrass : Seed
    {
        public SeedGrass() : base("seed_grass")
        {
            Name = "Grass Seed";
            Description = "A pinch of tiny seeds. Throw them onto bare dirt to grow grass there.";
            NewInventoryItemType = InventoryItemType.SEED_GRASS;
        }
    }
}
