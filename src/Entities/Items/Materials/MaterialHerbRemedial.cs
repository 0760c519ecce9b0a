/*
 * Defines the stackable Lovely Herb. Apart from its sprite key, name and HERB_REMEDIAL type, it is
 * set up like the Strange Herb, with fuel value 6.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialHerbRemedial : Material
    {

        public MaterialHerbRemedial() : base("herb_remedial")
        {
            this.Stackable = true;
            this.Name = "Lovely Herb";
            this.Description = "A plant.";
            this.AutoOrganizeString = "forager";
            this.NewInventoryItemType = InventoryItemType.HERB_REMEDIAL;
            this.FuelValue = 6;
        }
    }
}
