/*
 * Defines sulfur as a stackable, excavator-tagged material. The sprite and display name are
 * spelled "sulfur", while the inventory type is SULPHUR.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialSulphur : Material
    {
        public MaterialSulphur() 
            : base ("sulfur")
        {
            Name = "Sulfur";
            Description = "A yellow hunk of chalky material, it smells like rotten eggs and tastes like rotten eggs.";
            NewInventoryItemType = InventoryItemType.SULPHUR;
            Stackable = true;
            AutoOrganizeString = "excavator";
        }
    }
}
