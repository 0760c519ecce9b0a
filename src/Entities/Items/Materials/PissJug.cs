/*
 * Defines the piss jug inventory item with the full jug sprite, its name, description and item
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class PissJug : InventoryItem
    {
        public PissJug()
            : base(0, 0, ContentHandler.GetItemTextureBounds("piss_jug_full"))
        {
            Name = "A jug of piss";
            Description = "Ew, gross. Why did you pick that up? Can't you find another jug somewhere eyugh.";

            NewInventoryItemType = InventoryItemType.PISS_JUG;
        }
    }
}
