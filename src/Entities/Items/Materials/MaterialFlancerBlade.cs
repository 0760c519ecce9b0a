/*
 * Defines the Razor Leaf Blade organic material on the flancer_blade sprite, stackable as
 * FLANCER_BLADE.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialFlancerBlade : OrganicMaterial
    {
        public MaterialFlancerBlade()
            : base("flancer_blade")
        {
            Name = "Razor Leaf Blade";
            Description = "A sharp organically derived blade.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.FLANCER_BLADE;
        }
    }
}
