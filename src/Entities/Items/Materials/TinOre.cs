/*
 * Defines tin ore as an Ores.Ore with its name, description and TIN_ORE type. The description
 * names it as an additive for turning copper into bronze.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class TinOre : Ores.Ore
    {
        public TinOre() : base("ore_tin")
        {
            this.Name = "Tin Ore";
            this.Description = "A silvery, malleable metal that is not easily oxidized in air. It can be used as an additive when refining copper ore to create a bronze alloy.";
            this.NewInventoryItemType = InventoryItemType.TIN_ORE;
        }
    }
}
