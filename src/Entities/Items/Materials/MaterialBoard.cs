/*
 * Defines the Wood Board, a plain stackable Material on the wood_board sprite, with a FuelValue of
 * 3, as for the Wooden Dowel.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialBoard : Material
    {
        public MaterialBoard()
            : base("wood_board")
        {
            Stackable = true;
            Name = "Wood Board";
            Description = "Wood shaped into a board, used in construction and various carpentry related tasks.";
            NewInventoryItemType = InventoryItemType.WOOD_BOARD;
            FuelValue = 3;
        }
    }
}
