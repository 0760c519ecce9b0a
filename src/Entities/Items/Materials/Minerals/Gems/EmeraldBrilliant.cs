/*
 * Brilliant emerald, built on Emerald with the gem_emerald_brilliant sprite and
 * GEM_EMERALD_BRILLIANT type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class EmeraldBrilliant : Emerald {
        public EmeraldBrilliant() : base("gem_emerald_brilliant") {
            NewInventoryItemType = InventoryItemType.GEM_EMERALD_BRILLIANT;
            Name = "Brilliant Emerald";
        }
    }
}
