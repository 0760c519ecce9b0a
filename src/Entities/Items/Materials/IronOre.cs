/*
 * Defines iron ore as an Ores.Ore, passing "ore_iron" to the base constructor and setting its
 * display name, description and inventory type.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    class IronOre : Ores.Ore
    {
        public IronOre() : base("ore_iron")
        {
            this.Name = "Iron Ore";
            this.Description = "A mineral from which metallic iron can be extracted.";
            this.NewInventoryItemType = InventoryItemType.IRON_ORE;
        }
    }
}
