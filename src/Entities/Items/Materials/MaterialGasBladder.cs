/*
 * Defines the Gas Bladder organic material on the gas_bladder sprite, stackable as GAS_BLADDER.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialGasBladder : OrganicMaterial
    {
        public MaterialGasBladder()
            : base("gas_bladder")
        {
            Name = "Gas Bladder";
            Description = "A disgusting rubbery sack used to hold gas.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.GAS_BLADDER;
        }
    }
}
