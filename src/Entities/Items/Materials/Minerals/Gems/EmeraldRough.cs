/*
 * Rough emerald, built on Emerald with the gem_emerald_rough sprite and GEM_EMERALD_ROUGH type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class EmeraldRough : Emerald {
        public EmeraldRough() : base("gem_emerald_rough") {
            NewInventoryItemType = InventoryItemType.GEM_EMERALD_ROUGH;
            Name = "Rough Emerald";
        }
    }
}
