/*
 * Precise variant of Lens that sets its sprite, display name and item type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class LensPrecise : Lens
    {
        public LensPrecise()
            : base("meg_lens_precise")
        {
            Name = "Precise Lens";
            NewInventoryItemType = InventoryItemType.LENS_PRECISE;
        }
    }
}
