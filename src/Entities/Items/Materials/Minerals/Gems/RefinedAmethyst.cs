/*
 * Refined amethyst, built on Amethyst with the gem_amethyst_refined sprite and
 * GEM_AMETHYST_REFINED type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RefinedAmethyst : Amethyst {
        public RefinedAmethyst() : base("gem_amethyst_refined") {
            NewInventoryItemType = InventoryItemType.GEM_AMETHYST_REFINED;
            Name = "Refined Amethyst";
        }
    }
}
