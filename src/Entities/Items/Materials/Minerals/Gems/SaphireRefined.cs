/*
 * Refined sapphire, built on Saphire with the gem_sapphire_refined sprite and GEM_SAPPHIRE_REFINED
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class SaphireRefined : Saphire {
        public SaphireRefined() : base("gem_sapphire_refined") {
            NewInventoryItemType = InventoryItemType.GEM_SAPPHIRE_REFINED;
            Name = "Refined Sapphire";
        }
    }
}
