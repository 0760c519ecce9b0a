/*
 * Defines the Organic Joint material on the leaper_joint sprite, stackable, with its own
 * LEAPER_JOINT inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class LeaperJoint : OrganicMaterial
    {
        public LeaperJoint()
            : base("leaper_joint")
        {
            Name = "Organic Joint";
            Description = "A powerful joint from a creature with powerful legs. Composed primarily of bone and tendons.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.LEAPER_JOINT;
        }
    }
}
