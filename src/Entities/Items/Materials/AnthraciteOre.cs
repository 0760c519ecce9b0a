/*
 * Defines the anthracite item as an Ores.Ore, setting its display name, description text and
 * inventory type, with no fuel value of its own.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class AnthraciteOre : Ores.Ore
    {

        public AnthraciteOre() : base("anthracite")
        {
            this.Name = "Anthracite";
            this.Description = "A hard, compact variety of mineral coal that has a high luster. It can be used as an additive to refine iron ore into steel.";
            this.NewInventoryItemType = InventoryItemType.ANTHRACITE_ORE;
        }
    }
}
