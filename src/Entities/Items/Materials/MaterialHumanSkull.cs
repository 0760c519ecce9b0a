/*
 * Defines the Human Skull organic material on the skull sprite, stackable as HUMAN_SKULL.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialHumanSkull : OrganicMaterial
    {
        public MaterialHumanSkull()
            : base("skull")
        {
            Name = "Human Skull";
            Description = "The head bone of some poor soul.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.HUMAN_SKULL;
        }
    }
}
