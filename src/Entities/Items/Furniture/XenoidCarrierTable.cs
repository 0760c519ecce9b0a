
/*
 * Defines a furniture table that can optionally be stood on, with fixed display text and inventory
 * type.
 */
namespace SignsOfLife.Entities.Items.Furniture
{
    class XenoidCarrierTable : FurnitureItem
    {
        public XenoidCarrierTable() : base("xenoid_carrier_table")
        {
            Name = "Xenoid Carrier Table";
            Description = "A table composed of unknown materials.";
            // IsFlippable is not set here, so it keeps whatever value the base class gives it.
            StandOn = true;
            StandOnOptional = true;
            NewInventoryItemType = InventoryItemType.XENOID_CARRIER_TABLE;
        }
    }
}
