/*
 * Refined topaz, built on Topaz with the gem_topaz_refined sprite and GEM_TOPAZ_REFINED type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class TopazRefined : Topaz {
        public TopazRefined() : base("gem_topaz_refined") {
            NewInventoryItemType = InventoryItemType.GEM_TOPAZ_REFINED;
            Name = "Refined Topaz";
        }
    }
}
