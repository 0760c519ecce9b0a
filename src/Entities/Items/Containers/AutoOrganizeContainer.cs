/*
 * Turns a caller-supplied container UI into a physical item at position 0,0: the UI is linked back
 * to this item, and the UI's auto-organize string is copied onto the item.
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items.Containers
{
    class AutoOrganizeContainer : ContainerItem
    {
        public AutoOrganizeContainer(InventoryItemType itemType, string name, Container containerUI, string spriteName) : base(0, 0, containerUI, ContentHandler.GetItemTextureBounds(spriteName))
        {
            this.Name = name;

            this.GetContainerUI().SetPhysicalItem(this);

            this.NewInventoryItemType = itemType;

            this.AutoOrganizeString = containerUI.AutoOrganizeString;
        }
    }
}
