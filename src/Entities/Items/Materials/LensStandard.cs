/*
 * Standard variant of Lens that also sets the MEG Equipment category, which the Lens constructor
 * already assigns.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class LensStandard : Lens
    {
        public LensStandard()
            : base("meg_lens_standard")
        {
            Category = "MEG Equipment";

            Name = "Standard Lens";
            NewInventoryItemType = InventoryItemType.LENS_STANDARD;
        }
    }
}
