/*
 * Rough topaz: gem_topaz_rough sprite, GEM_TOPAZ_ROUGH type, and a description that replaces the
 * one Topaz sets.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class TopazRough : Topaz {
        public TopazRough() : base("gem_topaz_rough") {
            NewInventoryItemType = InventoryItemType.GEM_TOPAZ_ROUGH;
            Name = "Rough Topaz";
            Description = "This rough cut Topaz can be used in your M.E.G. tool in order to reduce the power draw of the Illumination function by 25%";
        }
    }
}
