/*
 * Defines the Spitter Gland organic material on the spitter_gland sprite, stackable as
 * SPITTER_GLAND.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialSpitterGland : OrganicMaterial
    {
        public MaterialSpitterGland()
            : base("spitter_gland")
        {
            Name = "Spitter Gland";
            Description = "Some gross piece of flesh and sinew that came out of one of those godawful spitting monsters.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.SPITTER_GLAND;
        }
    }
}
