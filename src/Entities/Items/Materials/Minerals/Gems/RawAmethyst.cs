/*
 * Raw amethyst, built on Amethyst with the gem_amethyst_crystalline sprite and GEM_AMETHYST_RAW
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RawAmethyst : Amethyst {
        public RawAmethyst() : base("gem_amethyst_crystalline") {
            NewInventoryItemType = InventoryItemType.GEM_AMETHYST_RAW;
            Name = "Raw Amethyst";
        }
    }
}
