/*
 * Defines the tin ingot with its sprite, name, description and inventory type on top of
 * MetalIngot.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class TinIngot : MetalIngot
    {
        public TinIngot() 
            : base ("ingot_tin")
        {
            Name = "Tin Ingot";
            Description = "A solid bar of tin.";
            NewInventoryItemType = InventoryItemType.TIN_INGOT;
        }
    }
}
