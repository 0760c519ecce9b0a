/*
 * Defines the bronze ingot, a stackable MetalIngot using the ingot_bronze sprite and the
 * BRONZE_INGOT type.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class BronzeIngot : MetalIngot {
        public BronzeIngot() : base("ingot_bronze") {
            Name = "Bronze Ingot";
            Description = "A hard copper alloy that uses tin as an additive.";
            NewInventoryItemType = InventoryItemType.BRONZE_INGOT;
        }
    }
}
