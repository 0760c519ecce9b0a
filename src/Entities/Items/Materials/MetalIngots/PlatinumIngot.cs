/*
 * Defines the platinum ingot, a stackable MetalIngot with the ingot_platinum sprite,
 * PLATINUM_INGOT type and its own description.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class PlatinumIngot : MetalIngot {
        public PlatinumIngot() : base("ingot_platinum") {
            Name = "Platinum Ingot";
            Description = "Platinum is a dense, malleable ductile metal that can be used to make advanced things.";
            NewInventoryItemType = InventoryItemType.PLATINUM_INGOT;
        }
    }
}
