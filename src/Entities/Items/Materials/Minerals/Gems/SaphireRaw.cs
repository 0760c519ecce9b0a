/*
 * Raw sapphire, built on Saphire with the gem_sapphire_raw sprite and GEM_SAPPHIRE_RAW type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class SaphireRaw : Saphire {
        public SaphireRaw() : base("gem_sapphire_raw") {
            NewInventoryItemType = InventoryItemType.GEM_SAPPHIRE_RAW;
            Name = "Raw Sapphire";
        }
    }
}
