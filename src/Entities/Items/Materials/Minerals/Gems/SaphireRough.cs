/*
 * Rough sapphire, built on Saphire with the gem_sapphire_rough sprite and GEM_SAPPHIRE_ROUGH type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class SaphireRough : Saphire {
        public SaphireRough() : base("gem_sapphire_rough") {
            NewInventoryItemType = InventoryItemType.GEM_SAPPHIRE_ROUGH;
            Name = "Rough Sapphire";
        }
    }
}
