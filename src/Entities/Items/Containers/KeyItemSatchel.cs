/*
 * A key item satchel, hidden from the player and not deletable, with a KeyItemPouchContainer
 * window, a leather satchel sprite and the auto-organize string "keyitem".
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items.Containers
{
    class KeyItemSatchel : AutoOrganizeContainer
    {
        public KeyItemSatchel() : base(InventoryItemType.KEY_ITEM_SATCHEL, "Key Item Satchel", new KeyItemPouchContainer(), "container_leather_satchel")
        {
            Name = "Key Item Satchel";
            Description = "A sturdy satchel that keeps important things safe.";
            HiddenFromPlayer = true;
            CanDelete = false;
            AutoOrganizeString = "keyitem";
        }
    }
}
