/*
 * Defines the Raw Bacon organic material on the meat_bacon sprite, stackable as RAW_BACON.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialRawBacon : OrganicMaterial
    {
        public MaterialRawBacon()
            : base("meat_bacon")
        {
            Name = "Raw Bacon";
            Description = "Raw bits of bacon. Find a heat source and you can cook it.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.RAW_BACON;
        }
    }
}
