/*
 * Pairs an item ID with a complexity value, both set by the constructor.
 */
namespace SignsOfLife.IO
{
    internal class InventoryItemData
    {
        public int ItemID;
        public int Complexity;

        public InventoryItemData(int itemID, int complexity)
        {
            ItemID = itemID;
            Complexity = complexity;
        }
    }
}
