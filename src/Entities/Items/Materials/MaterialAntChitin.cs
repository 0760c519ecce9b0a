/*
 * Defines the Ant Chitin organic material on the ant_chitin sprite, stackable as ANT_CHITIN.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialAntChitin : OrganicMaterial
    {
        public MaterialAntChitin()
            : base("ant_chitin")
        {
            Name = "Ant Chitin";
            Description = "A hunk of hard ant bits.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.ANT_CHITIN;
        }
    }
}
