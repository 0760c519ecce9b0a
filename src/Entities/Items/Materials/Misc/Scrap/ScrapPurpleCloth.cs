/*
 * Defines purple cloth scraps as a stackable scrap item, replacing the non-stackable default set
 * by Scrap.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class ScrapPurpleCloth : Scrap
    {
        public ScrapPurpleCloth()
            : base("cloth_scraps_purple")
        {
            Name = "Scraps of Purple Cloth";
            Description = "Scraps of purple cloth.";
            NewInventoryItemType = InventoryItemType.SCRAP_PURPLE_CLOTH;
            Stackable = true;
        }
    }
}
