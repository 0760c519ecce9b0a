/*
 * Defines salt as a stackable material with its sprite, SALT inventory type, flavor description
 * and the excavator auto-organize tag.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialSalt : Material
    {
        public MaterialSalt()
            : base("salt")
        {
            Name = "Salt";
            Description = "A crystalline mineral composed of sodium chloride. It wards off spells and can be used to deter various forms of occult beasts.";
            NewInventoryItemType = InventoryItemType.SALT;
            Stackable = true;
            AutoOrganizeString = "excavator";
        }
    }
}
