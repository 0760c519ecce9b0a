/*
 * Defines platinum ore as an Ores.Ore, giving "ore_platinum" to the base and setting its name,
 * description and PLATINUM_ORE type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class PlatinumOre : Ores.Ore
    {

        public PlatinumOre() : base("ore_platinum")
        {
            this.Name = "Platinum Ore";
            this.Description = "A collection of dirt, miscelaneous minerals and a healthy amount of unrefined platinum.";
            this.NewInventoryItemType = InventoryItemType.PLATINUM_ORE;
        }
    }
}
