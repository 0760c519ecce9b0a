/*
 * Defines the gold ingot with the ingot_gold sprite and GOLD_INGOT type.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class GoldIngot : MetalIngot {
        public GoldIngot() : base("ingot_gold") {
            Name = "Gold Ingot";
            NewInventoryItemType = InventoryItemType.GOLD_INGOT;
        }
    }
}
