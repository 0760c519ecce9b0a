/*
 * Refined emerald, built on Emerald with the gem_emerald_refined sprite and GEM_EMERALD_REFINED
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class EmeraldRefined : Emerald {
        public EmeraldRefined() : base("gem_emerald_refined") {
            NewInventoryItemType = InventoryItemType.GEM_EMERALD_REFINED;
            Name = "Refined Emerald";
        }
    }
}
