/*
 * Defines the Feather organic material on the feather sprite, stackable as FEATHER, with a
 * description joined from two string pieces.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialFeather : OrganicMaterial
    {
        public MaterialFeather()
            : base("feather")
        {
            Name = "Feather";
            Description = "Fluffy scales, typically found on chickens. Commonly used "
                + "in the construction of arrows and native american headdresses.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.FEATHER;
        }
    }
}
