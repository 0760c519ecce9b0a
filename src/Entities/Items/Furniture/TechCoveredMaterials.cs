/*
 * Furniture that can optionally be stood on and can be flipped. It sets a display name and
 * inventory type but no description.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechCoveredMaterials : FurnitureItem
    {
        public TechCoveredMaterials() : base("hephaestus_covered_materials")
        {
            Name = "Covered Materials";
            StandOn = true;
            StandOnOptional = true;
            IsFlippable = true;
            NewInventoryItemType = InventoryItemType.TECH_MATERIALS_COVERED;
        }
    }
}
