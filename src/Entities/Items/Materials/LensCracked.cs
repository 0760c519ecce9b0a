/*
 * Cracked variant of Lens that sets its sprite, display name and item type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class LensCracked : Lens
    {
        public LensCracked()
            : base("meg_lens_cracked")
        {
            Name = "Cracked Lens";
            NewInventoryItemType = InventoryItemType.LENS_CRACKED;
        }
    }
}
