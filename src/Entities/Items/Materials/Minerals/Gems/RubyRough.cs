/*
 * Rough ruby: gem_ruby_rough sprite, GEM_RUBY_ROUGH type, and a description replacing Ruby's that
 * names three tiles.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RubyRough : Ruby {
        public RubyRough() : base("gem_ruby_rough") {   
            NewInventoryItemType = InventoryItemType.GEM_RUBY_ROUGH;
            Name = "Rough Ruby";
            Description = "A gorgeous red gem. Can be used to upgrade your MEG laser's speed. Allows digging 3 tiles at once.";
        }
    }
}
