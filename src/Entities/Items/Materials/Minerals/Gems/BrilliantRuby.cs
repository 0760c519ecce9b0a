/*
 * Brilliant ruby: gem_ruby_brilliant sprite, GEM_RUBY_BRILLIANT type, and a description that
 * replaces Ruby's to name six tiles.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class BrilliantRuby : Ruby {
        public BrilliantRuby() : base("gem_ruby_brilliant") {
            NewInventoryItemType = InventoryItemType.GEM_RUBY_BRILLIANT;
            Name = "Brilliant Ruby";
            Description = "A gorgeous red gem. Can be used to upgrade your MEG laser's speed. Allows digging 6 tiles at once.";
        }
    }
}
