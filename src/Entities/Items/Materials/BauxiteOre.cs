/*
 * Defines the bauxite item, shown to the player as Aluminum Ore, by setting its name, description
 * and inventory type on an Ores.Ore.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class BauxiteOre : Ores.Ore
    {

        public BauxiteOre() : base("bauxite")
        {
            this.Name = "Aluminum Ore";
            this.Description = "A brown ore that can be smelted into aluminum. Also known as Bauxite.";
            this.NewInventoryItemType = InventoryItemType.BAUXITE;
        }
    }
}
