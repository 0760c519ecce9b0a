/*
 * Faceted rose quartz, built on RoseQuartz with the gem_rosequartz_faceted sprite and
 * GEM_ROSE_QUARTZ_FACETED type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RoseQuartzFaceted : RoseQuartz {
        public RoseQuartzFaceted() : base("gem_rosequartz_faceted") {
            NewInventoryItemType = InventoryItemType.GEM_ROSE_QUARTZ_FACETED;
            Name = "Faceted Rose Quartz";
        }
    }
}
