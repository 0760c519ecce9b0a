/*
 * Defines Rock Lips, a stackable organic material on the rock_lips sprite, with inventory type
 * GEOGUY_LIPS and Stealable turned off.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class RockLips : OrganicMaterial
    {
        public RockLips()
            : base("rock_lips")
        {
            Name = "Rock Lips";
            Description = "Hard rocky and luscious lips.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.GEOGUY_LIPS;
            Stealable = false;
        }
    }
}
