
/*
 * Defines a flippable furniture item that can be stood on. It has a name but no description set
 * here.
 */
namespace SignsOfLife.Entities.Items.Furniture
{
    class TechCableSpool : FurnitureItem
    {
        public TechCableSpool() : base("tech_cable_spool")
        {
            Name = "Cable Spool";
            // Both stand-on flags are set together, as on the tables.
            StandOn = true;
            StandOnOptional = true;
            IsFlippable = true;
            NewInventoryItemType = InventoryItemType.TECH_CABLE_SPOOL;
        }
    }
}
