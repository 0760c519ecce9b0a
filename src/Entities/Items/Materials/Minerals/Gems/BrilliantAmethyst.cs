/*
 * Brilliant amethyst, built on Amethyst with the gem_amethyst_brilliant sprite and
 * GEM_AMETHYST_BRILLIANT type.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class BrilliantAmethyst : Amethyst {
        public BrilliantAmethyst() : base("gem_amethyst_brilliant") {
            NewInventoryItemType = InventoryItemType.GEM_AMETHYST_BRILLIANT;
            Name = "Brilliant Amethyst";
        }
    }
}
