/*
 * Defines steel gun parts as a stackable Material built with the "gun_parts" key, with a fixed
 * name, description and GUN_PARTS_STEEL inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialGunPartsSteel : Material
    {
        public MaterialGunPartsSteel()
            : base("gun_parts")
        {
            Name = "Steel Gun Parts";
            Description = "Various steel parts used in the construction of guns.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.GUN_PARTS_STEEL;
        }
    }
}
