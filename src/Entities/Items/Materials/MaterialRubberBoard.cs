/*
 * Defines the stackable rubbery wood board with fuel value 3. MaterialRubberLog and
 * MaterialStickRubber register it as their stone-blade grinder output, at 3 and 1 boards
 * respectively.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialRubberBoard : Material
    {
        public MaterialRubberBoard() : base("wood_rubber_board")
        {
            this.Stackable = true;
            this.Name = "Rubbery Wood Board";
            this.Description = "Rubbery wood shaped into a board, used in construction and various carpentry related tasks that require a more rubbery texture for some reason.";
            this.NewInventoryItemType = InventoryItemType.RUBBER_WOOD_BOARD;
            this.FuelValue = 3;
        }
    }
}
