/*
 * A pallet that can optionally be stood on and can be flipped. It sets its sprite entry, name and
 * inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechMaterialPallet : FurnitureItem
    {
        public TechMaterialPallet() : base("tech_material_pallet")
        {
            Name = "Material Pallet";
            StandOn = true;
            StandOnOptional = true;
            IsFlippable = true;
            NewInventoryItemType = InventoryItemType.TECH_MATERIAL_PALLET;
        }
    }
}
