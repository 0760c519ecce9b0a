/*
 * Faceted emerald, built on Emerald with the gem_emerald_faceted sprite and GEM_EMERALD_FACETED
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class EmeraldFaceted : Emerald {
        public EmeraldFaceted() : base("gem_emerald_faceted") {
            NewInventoryItemType = InventoryItemType.GEM_EMERALD_FACETED;
            Name = "Faceted Emerald";
        }
    }
}
