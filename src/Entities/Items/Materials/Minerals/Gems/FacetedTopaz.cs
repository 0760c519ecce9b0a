/*
 * Faceted topaz, built on Topaz with the gem_topaz_faceted sprite and GEM_TOPAZ_FACETED type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class FacetedTopaz : Topaz {
        public FacetedTopaz() : base("gem_topaz_faceted") {
            NewInventoryItemType = InventoryItemType.GEM_TOPAZ_FACETED;
            Name = "Faceted Topaz";
        }
    }
}
