/*
 * Defines red cloth scraps as a stackable scrap item, overriding the non-stackable default from
 * Scrap.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class ScrapRedCloth : Scrap
    {
        public ScrapRedCloth()
            : base("cloth_scraps_red")
        {
            Name = "Scraps of Red Cloth";
            Description = "Scraps of red cloth.";
            NewInventoryItemType = InventoryItemType.SCRAP_RED_CLOTH;
            Stackable = true;
        }
    }
}
