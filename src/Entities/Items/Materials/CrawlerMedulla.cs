/*
 * Defines the Medulla organic material on the crawler_medusa_ganglion sprite, stackable, with
 * Stealable turned off.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class CrawlerMedulla : OrganicMaterial
    {
        public CrawlerMedulla()
            : base("crawler_medusa_ganglion")
        {

            Name = "Medulla";
            Description = "A pulsing mass of pink matter.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.CRAWLER_MEDULLA;
            Stealable = false;
        }

    }
}
