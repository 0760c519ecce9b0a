/*
 * Defines a leather satchel item backed by a new BillyContainer, tagged with the BILLY_SATCHEL
 * inventory type.
 */
using SignsOfLife.UI.Containers;
using Microsoft.Xna.Framework;
namespace SignsOfLife.Entities.Items.Containers {
    class BillySatchel : ContainerItem {
        public BillySatchel() : base(0,0, new BillyContainer(), ContentHandler.GetItemTextureBounds("container_leather_satchel")) {
            Name = "Leather Satchel";
            Description =
                "A tidy leather satchel, whose primary purpose is to carry various goods.";
            // Gives the container's UI a reference back to this satchel as its physical item.
            GetContainerUI().SetPhysicalItem(this);

            NewInventoryItemType = InventoryItemType.BILLY_SATCHEL;

        }
    }
}
