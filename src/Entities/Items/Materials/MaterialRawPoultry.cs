/*
 * Defines the Raw Poultry organic material on the meat_chicken sprite, stackable as RAW_POULTRY.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialRawPoultry : OrganicMaterial
    {
        public MaterialRawPoultry()
            : base("meat_chicken")
        {
            Name = "Raw Poultry";
            Description = "Raw meat from some kind of fowl creature.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.RAW_POULTRY;
        }
    }
}
