/*
 * Defines the Raw Crawler Meat organic material on the meat_crawler sprite, stackable as
 * RAW_CRAWLER_MEAT.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialRawCrawlerMeat : OrganicMaterial
    {
        public MaterialRawCrawlerMeat()
            : base("meat_crawler")
        {
            Name = "Raw Crawler Meat";
            Description = "A glob of muscle sinew and organ meat from one of those spiky bastards.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.RAW_CRAWLER_MEAT;
        }
    }
}
