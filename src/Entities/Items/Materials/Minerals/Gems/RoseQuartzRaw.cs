/*
 * Raw rose quartz, built on RoseQuartz with the gem_rosequartz_crystalline sprite and
 * GEM_ROSE_QUARTZ_RAW type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RoseQuartzRaw : RoseQuartz {
        public RoseQuartzRaw() : base("gem_rosequartz_crystalline") {
            NewInventoryItemType = InventoryItemType.GEM_ROSE_QUARTZ_RAW;
            Name = "Raw Rose Quartz";
        }
    }
}
