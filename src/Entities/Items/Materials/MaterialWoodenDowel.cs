/*
 * Defines the Wooden Dowel, a plain stackable Material on the wooden_dowel sprite, with a
 * FuelValue of 3, as for the Wood Board.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialWoodenDowel : Material
    {
        public MaterialWoodenDowel()
            : base("wooden_dowel")
        {
            Stackable = true;
            Name = "Wooden Dowel";
            Description = "A wooden rod.";
            NewInventoryItemType = InventoryItemType.WOOD_DOWEL;
            FuelValue = 3;
        }
    }
}
