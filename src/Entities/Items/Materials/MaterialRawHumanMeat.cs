/*
 * Defines Raw Human Meat, stackable, sharing the meat_red texture key with MaterialRawRedMeat; the
 * RAW_HUMAN_MEAT inventory type tells them apart.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialRawHumanMeat : OrganicMaterial
    {
        public MaterialRawHumanMeat()
            : base("meat_red")
        {
            Name = "Raw Human Meat";
            Description = "Raw red meat. You should probably cook it on a heat source. Or.. maybe just leave it where you found it...";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.RAW_HUMAN_MEAT;
        }
    }
}
