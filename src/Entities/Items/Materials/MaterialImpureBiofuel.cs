/*
 * Defines stackable Impure Biofuel on the biofuel_impure sprite, with a FuelValue of 10, half that
 * of Biofuel.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialImpureBiofuel : OrganicMaterial
    {
        public MaterialImpureBiofuel()
            : base("biofuel_impure")
        {
            Name = "Impure Biofuel";
            Description = "A weak biological fuel.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.IMPURE_BIOFUEL;
            FuelValue = 10;
        }
    }
}
