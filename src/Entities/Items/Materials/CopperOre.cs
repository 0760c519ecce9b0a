/*
 * Defines copper ore as an Ores.Ore; the constructor passes "ore_copper" to the base and then sets
 * the display name, description and inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class CopperOre : Ores.Ore
    {

        public CopperOre() : base("ore_copper")
        {
            this.Name = "Copper Ore";
            this.Description = "A relatively soft, malleable metal with a reddish orange color. It has a high thermal and electric conductivity.";
            this.NewInventoryItemType = InventoryItemType.COPPER_ORE;
        }
    }
}
