/*
 * Stackable construction item, a tool bin using the "tool_bin" sprite; it sets only descriptive
 * fields and its inventory type.
 */
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class TechToolBin : InventoryItem
    {
        public TechToolBin() : base(0, 0, ContentHandler.GetItemTextureBounds("tool_bin"))
        {
            Category = "Construction";
            Stackable = true;
            Name = "Tool Bin";
            Description = "A container for storing tools.";
            NewInventoryItemType = InventoryItemType.TECH_TOOL_BIN;
        }
    }
}
