/*
 * Defines bornite ore as an Ores.Ore, passing "ore_bornite" to the base constructor and then
 * setting its name, description and inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class BorniteOre : Ores.Ore
    {

        public BorniteOre() : base("ore_bornite")
        {
            this.Name = "Bornite Ore";
            this.Description = "A collection of dirt, miscelaneous minerals and a healthy amount of unrefined bornite.";
            this.NewInventoryItemType = InventoryItemType.BORNITE_ORE;
        }
    }
}
