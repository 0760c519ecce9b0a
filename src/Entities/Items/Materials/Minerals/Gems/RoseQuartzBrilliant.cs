/*
 * Brilliant rose quartz, built on RoseQuartz with the gem_rosequartz_brilliant sprite and
 * GEM_ROSE_QUARTZ_BRILLIANT type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RoseQuartzBrilliant : RoseQuartz {
        public RoseQuartzBrilliant() : base("gem_rosequartz_brilliant") { 
            NewInventoryItemType = InventoryItemType.GEM_ROSE_QUARTZ_BRILLIANT;
            Name = "Brilliant Rose Quartz";
        }
    }
}
