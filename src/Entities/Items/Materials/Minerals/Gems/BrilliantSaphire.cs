/*
 * Brilliant sapphire, built on Saphire with the gem_sapphire_brilliant sprite and
 * GEM_SAPPHIRE_BRILLIANT type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class BrilliantSaphire : Saphire {
        public BrilliantSaphire() : base("gem_sapphire_brilliant") {
            NewInventoryItemType = InventoryItemType.GEM_SAPPHIRE_BRILLIANT;
            Name = "Brilliant Sapphire";
        }
    }
}
