/*
 * Defines a limestone chunk as a stackable material with its sprite, inventory type, description
 * and the excavator auto-organize tag.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialLimestoneChunk : Material
    {
        public MaterialLimestoneChunk()
            : base("limestone_chunk")
        {
            Name = "Chunk of Limestone";
            Description = "A little chunk of limestone.";
            NewInventoryItemType = InventoryItemType.LIMESTONE_CHUNK;
            Stackable = true;
            AutoOrganizeString = "excavator";
        }
    }
}
