/*
 * Brilliant topaz, built on Topaz with the gem_topaz_brilliant sprite and GEM_TOPAZ_BRILLIANT
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class BrilliantTopaz : Topaz {
        public BrilliantTopaz() : base("gem_topaz_brilliant") {
            NewInventoryItemType = InventoryItemType.GEM_TOPAZ_BRILLIANT;
            Name = "Brilliant Topaz";
        }
    }
}
