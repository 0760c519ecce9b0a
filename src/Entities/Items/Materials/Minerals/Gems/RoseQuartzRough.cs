/*
 * Rough rose quartz, built on RoseQuartz with the gem_rosequartz_rough sprite and
 * GEM_ROSE_QUARTZ_ROUGH type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RoseQuartzRough : RoseQuartz {
        public RoseQuartzRough() : base("gem_rosequartz_rough") {
            NewInventoryItemType = InventoryItemType.GEM_ROSE_QUARTZ_ROUGH;
            Name = "Rough Rose Quartz";
        }
    }
}
