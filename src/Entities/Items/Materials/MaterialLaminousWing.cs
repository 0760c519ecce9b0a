/*
 * Defines the Laminous Wing organic material on the laminous_wing sprite, stackable as
 * LAMINOUS_WING.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialLaminousWing : OrganicMaterial
    {
        public MaterialLaminousWing()
            : base("laminous_wing")
        {
            Name = "Laminous Wing";
            Description = "A piece of flesh, stretched between some bones.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.LAMINOUS_WING;
        }
    }
}
