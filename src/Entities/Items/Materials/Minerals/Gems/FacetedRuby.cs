/*
 * Faceted ruby: gem_ruby_faceted sprite, GEM_RUBY_FACETED type, and a description replacing Ruby's
 * that names five tiles.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class FacetedRuby : Ruby {
        public FacetedRuby() : base("gem_ruby_faceted") {
            NewInventoryItemType = InventoryItemType.GEM_RUBY_FACETED;
            Name = "Faceted Ruby";
            Description = "A gorgeous red gem. Can be used to upgrade your MEG laser's speed. Allows digging 5 tiles at once.";
        }
    }
}
