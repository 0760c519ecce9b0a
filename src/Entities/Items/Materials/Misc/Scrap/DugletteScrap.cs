/*
 * Defines a stackable scrap item shown as Makeshift Scrap. Setting Stackable after the base
 * constructor replaces the false that Scrap assigns.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class DugletteScrap : Scrap
    {
        public DugletteScrap()
            : base("duglette_metal_scrap")
        {
            Name = "Makeshift Scrap";
            Description = "A hunk of scrap metal. It looks like it could be used to construct some crude makeshift devices or smelted to recover some of the iron used in its construction.";
            NewInventoryItemType = InventoryItemType.SCRAP_DUGLETTE;
            Stackable = true;
        }
    }
}
