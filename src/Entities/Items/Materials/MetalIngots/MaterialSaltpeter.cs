/*
 * Defines saltpeter as a stackable material with its sprite, inventory type, description and the
 * excavator auto-organize tag.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialSaltpeter : Material
    {
        public MaterialSaltpeter()
            : base("saltpeter")
        {
            Name = "Saltpeter";
            Description = "A white crystalline material.";
            NewInventoryItemType = InventoryItemType.SALTPETER;
            Stackable = true;
            AutoOrganizeString = "excavator";
        }
    }
}
