/*
 * Defines silver ore as an Ores.Ore, passing "ore_silver" to the base constructor and setting its
 * name, description and SILVER_ORE type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class SilverOre : Ores.Ore
    {

        public SilverOre() : base("ore_silver")
        {
            this.Name = "Silver Ore";
            this.Description = "Another silvery malleable metal, but this one is actually silver. It is traditionally prized for its mystical properties.";
            this.NewInventoryItemType = InventoryItemType.SILVER_ORE;
        }
    }
}
