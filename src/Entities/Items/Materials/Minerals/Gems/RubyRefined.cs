/*
 * Refined ruby: gem_ruby_refined sprite, GEM_RUBY_REFINED type, and a description replacing Ruby's
 * that names four tiles.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RubyRefined : Ruby {
        public RubyRefined() : base("gem_ruby_refined") {
            NewInventoryItemType = InventoryItemType.GEM_RUBY_REFINED;
            Name = "Refined Ruby";
            Description = "A gorgeous red gem. Can be used to upgrade your MEG laser's speed. Allows digging 4 tiles at once.";
        }
    }
}
