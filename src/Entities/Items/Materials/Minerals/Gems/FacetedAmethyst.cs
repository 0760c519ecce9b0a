/*
 * Faceted amethyst, built on Amethyst with the gem_amethyst_faceted sprite and
 * GEM_AMETHYST_FACETED type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class FacetedAmethyst : Amethyst {
        public FacetedAmethyst() : base("gem_amethyst_faceted") {
            NewInventoryItemType = InventoryItemType.GEM_AMETHYST_FACETED;
            Name = "Faceted Amethyst";
        }
    }
}
