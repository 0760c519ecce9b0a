/*
 * Defines the aluminum ingot, a stackable MetalIngot using the ingot_aluminum sprite and the
 * ALUMINUM_INGOT type.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class AluminumIngot : MetalIngot {
        public AluminumIngot() : base("ingot_aluminum") {
            Name = "Aluminum Ingot";
            Description = "A soft durable and lightweight metal.";
            NewInventoryItemType = InventoryItemType.ALUMINUM_INGOT;
        }
    }
}
