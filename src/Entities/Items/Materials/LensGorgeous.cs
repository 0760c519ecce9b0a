/*
 * Gorgeous variant of Lens that sets its sprite, display name and item type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class LensGorgeous : Lens
    {
        public LensGorgeous()
            : base("meg_lens_gorgeous")
        {
            Name = "Gorgeous Lens";
            NewInventoryItemType = InventoryItemType.LENS_GORGEOUS;
        }
    }
}
