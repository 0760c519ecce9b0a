/*
 * Defines the bornite ingot, a stackable MetalIngot using the ingot_bornite sprite and the
 * BORNITE_INGOT type.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class BorniteIngot : MetalIngot {
        public BorniteIngot() : base("ingot_bornite") {
            Name = "Bornite Ingot";
            Description = "A gorgeous metal, prized for its fabulous colors.";
            NewInventoryItemType = InventoryItemType.BORNITE_INGOT;
        }
    }
}
