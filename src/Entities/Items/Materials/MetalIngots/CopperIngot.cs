/*
 * Defines the copper ingot, a stackable MetalIngot with the ingot_copper sprite and COPPER_INGOT
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class CopperIngot : MetalIngot {
        public CopperIngot() : base("ingot_copper") {
            Name = "Copper Ingot";
            Description = "A solid bar of refined copper.";
            NewInventoryItemType = InventoryItemType.COPPER_INGOT;
        }
    }
}
