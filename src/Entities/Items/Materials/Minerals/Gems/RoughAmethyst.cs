/*
 * Rough amethyst, built on Amethyst with the gem_amethyst_rough sprite and GEM_AMETHYST_ROUGH
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RoughAmethyst : Amethyst {
        public RoughAmethyst() : base("gem_amethyst_rough") {
            NewInventoryItemType = InventoryItemType.GEM_AMETHYST_ROUGH;
            Name = "Rough Amethyst";
        }
    }
}
