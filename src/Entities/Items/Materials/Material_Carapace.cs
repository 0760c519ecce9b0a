/*
 * Defines a stackable organic carapace material, passing "carapace_organic" to OrganicMaterial
 * before setting its name, description and inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class Material_Carapace : OrganicMaterial
    {
        public Material_Carapace()
            : base("carapace_organic")
        {
            Name = "Carapace";
            Description = "A hard bit of chitinous material.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.CARAPACE;
        }
    }
}
