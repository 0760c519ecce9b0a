/*
 * Defines the stackable Strange Herb, a plant filed under the forager tag with fuel value 6, the
 * same as the Lovely Herb and logs.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialHerbCatalyst : Material
    {

        public MaterialHerbCatalyst() : base("herb_catalyst")
        {
            this.Stackable = true;
            this.Name = "Strange Herb";
            this.Description = "A plant.";
            this.AutoOrganizeString = "forager";
            this.NewInventoryItemType = InventoryItemType.HERB_CATALYST;
            this.FuelValue = 6;
        }
    }
}
