/*
 * Defines the Ant Ichor organic material on the ant_ichor sprite, stackable as ANT_ICHOR.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialAntIchor : OrganicMaterial
    {
        public MaterialAntIchor()
            : base("ant_ichor")
        {
            Name = "Ant Ichor";
            Description = "A globby bit of ant guts.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.ANT_ICHOR;
        }
    }
}
