/*
 * Defines the Mature Tortoise Gland organic material on the mature_tortoise_gland sprite,
 * stackable as MATURE_TORTOISE_GLAND, with Stealable turned off.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class Material_MatureTortoiseGland : OrganicMaterial
    {
        public Material_MatureTortoiseGland()
            : base("mature_tortoise_gland")
        {
            Name = "Mature Tortoise Gland";
            Description = "A strange organ from a strange large tortoise-like creature. It is a bit slimey and warm to the touch.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.MATURE_TORTOISE_GLAND;
            Stealable = false;
        }
    }
}
