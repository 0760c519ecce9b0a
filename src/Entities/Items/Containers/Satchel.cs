/*
 * A plain, visible leather satchel: an auto-organizing container item whose window is a 100 by 100
 * bag.
 */
namespace SignsOfLife.Entities.Items.Containers
{
    class Satchel : AutoOrganizeContainer
    {
        public Satchel() : base(InventoryItemType.SATCHEL, "Satchel", new BagContainer(100, 100), "container_leather_satchel")
        {
            Name = "Satchel";
            Description = "A plain leather satchel for carrying odds and ends.";
        }
    }
}
