/*
 * Faceted sapphire, built on Saphire with the gem_sapphire_faceted sprite and GEM_SAPPHIRE_FACETED
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class FacetedSaphire : Saphire {
        public FacetedSaphire() : base("gem_sapphire_faceted") {
            NewInventoryItemType = InventoryItemType.GEM_SAPPHIRE_FACETED;
            Name = "Faceted Sapphire";
        }
    }
}
