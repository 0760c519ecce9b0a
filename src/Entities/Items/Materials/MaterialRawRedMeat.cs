/*
 * Defines Raw Red Meat, stackable on the meat_red sprite, which MaterialRawHumanMeat also uses
 * under another inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialRawRedMeat : OrganicMaterial
    {
        public MaterialRawRedMeat()
            : base("meat_red")
        {
            Name = "Raw Red Meat";
            Description = "Raw red meat. You should probably cook it on a heat source.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.RAW_RED_MEAT;
        }
    }
}
