/*
 * Defines the silver ingot by setting only its sprite, name, description and inventory type;
 * everything else comes from MetalIngot.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class SilverIngot : MetalIngot
    {
        public SilverIngot() 
            : base ("ingot_silver")
        {
            Name = "Silver Ingot";
            Description = "A solid bar of Silver.";
            NewInventoryItemType = InventoryItemType.SILVER_INGOT;
        }
    }
}
