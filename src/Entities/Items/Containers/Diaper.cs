/*
 * Container item whose contents live in a DiaperContainer UI linked back to it, registered under
 * the DIAPER inventory type with a fixed name and description.
 */
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items.Containers
{
    class Diaper : ContainerItem
    {
        public Diaper() : base(0, 0, new DiaperContainer(), ContentHandler.GetItemTextureBounds("diaper"))
        {
            this.Name = "Dirty Diaper";
            this.Description = "A standard issue diaper filled with excrement.";

            this.GetContainerUI().SetPhysicalItem(this);

            this.NewInventoryItemType = InventoryItemType.DIAPER;

        }
    }
}
