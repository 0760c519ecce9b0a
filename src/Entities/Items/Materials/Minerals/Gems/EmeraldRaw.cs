/*
 * Raw emerald, built on Emerald with the gem_emerald_raw sprite and GEM_EMERALD_RAW type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class EmeraldRaw : Emerald {
        public EmeraldRaw() : base("gem_emerald_raw") {
            NewInventoryItemType = InventoryItemType.GEM_EMERALD_RAW;
            Name = "Raw Emerald";
        }
    }
}
