/*
 * Refined rose quartz, built on RoseQuartz with the gem_rosequartz_refined sprite and
 * GEM_ROSE_QUARTZ_REFINED type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RoseQuartzRefined : RoseQuartz {
        public RoseQuartzRefined() : base("gem_rosequartz_refined") {
            NewInventoryItemType = InventoryItemType.GEM_ROSE_QUARTZ_REFINED;
            Name = "Refined Rose Quartz";
        }
    }
}
