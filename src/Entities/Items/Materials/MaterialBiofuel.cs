/*
 * Defines stackable Biofuel on the biofuel sprite, with a FuelValue of 20, twice the Impure
 * Biofuel value.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialBiofuel : OrganicMaterial
    {
        public MaterialBiofuel()
            : base("biofuel")
        {
            Name = "Biofuel";
            Description = "A high quality biological fuel.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.BIOFUEL;
            FuelValue = 20;
        }
    }
}
