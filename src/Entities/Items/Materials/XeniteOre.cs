/*
 * Defines the Xenite ore item as an Ore using the ore_xenite sprite name, with its name,
 * description and item type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
	class XeniteOre : SignsOfLife.Entities.Items.Materials.Ores.Ore
	{
		public XeniteOre() : base("ore_xenite")
		{
			Name = "Strange Purple Ore";
			Description = "A strange purple ore that seems to be made of an unknown substance.";
			NewInventoryItemType = InventoryItemType.XENITE_ORE;
		}
	}
}
