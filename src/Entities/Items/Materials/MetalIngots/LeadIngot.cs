/*
 * Defines the lead ingot, a stackable MetalIngot with the ingot_lead sprite, LEAD_INGOT type and a
 * description.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots {
    class LeadIngot : MetalIngot {
        public LeadIngot() : base("ingot_lead") {
            Name = "Lead Ingot";
            Description = "A solid bar of lead. Commonly used any time you need something hard and heavy.";
            NewInventoryItemType = InventoryItemType.LEAD_INGOT;
        }
    }
}
