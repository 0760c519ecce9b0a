/*
 * Hidden auto-organizing satchel whose contents live in a CraftingPouchContainer.
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items.Containers
{
    class CraftingSatchel : AutoOrganizeContainer
    {
        public CraftingSatchel() : base(InventoryItemType.CRAFTING_SATCHEL, "Crafting Satchel", new CraftingPouchContainer(100,100), "container_leather_satchel")
        {
            this.Name = "Crafting Satchel";
            this.Description = "A tidy leather satchel, whose primary purpose is to carry various goods.";

            this.HiddenFromPlayer = true;
            // Runs after the base constructor copied the UI's auto-organize string, so "crafting"
            // replaces it.
            this.AutoOrganizeString = "crafting";
        }
    }
}
