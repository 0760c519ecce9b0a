namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// The ore that gold deposits (OverlayType.GOLD_ORE) drop when mined.
    /// </summary>
    class GoldOre : Ores.Ore
    {

        public GoldOre() : base("ore_gold")
        {
            this.Name = "Gold Ore";
            this.Description = "A soft, heavy yellow metal that never tarnishes. It is prized above most others.";
            this.NewInventoryItemType = InventoryItemType.GOLD_ORE;
        }
    }
}
