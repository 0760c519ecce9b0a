/*
 * Defines the steel ingot by setting only its sprite, name, description and STEEL_INGOT inventory
 * type; the remaining behavior comes from MetalIngot.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class SteelIngot : MetalIngot
    {
        public SteelIngot()
            : base("ingot_steel")
        {
            Name = "Steel Ingot";
            Description = "A hard, strong, gray or bluish-gray alloy of iron with coal or anthracite used as an additive. Used extensively as a structural and fabricating material";
            NewInventoryItemType = InventoryItemType.STEEL_INGOT;
        }
    }
}
