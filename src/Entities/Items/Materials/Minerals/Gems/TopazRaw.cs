/*
 * Raw topaz, built on Topaz with the gem_topaz_raw sprite and GEM_TOPAZ_RAW type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class TopazRaw : Topaz {
        public TopazRaw() : base("gem_topaz_raw") {
            NewInventoryItemType = InventoryItemType.GEM_TOPAZ_RAW;
            Name = "Raw Topaz";
        }
    }
}
