/*
 * Defines black powder as a stackable material with a sprite, inventory type and description, and
 * sets no auto-organize tag.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialBlackPowder : Material
    {
        public MaterialBlackPowder()
            : base("black_powder")
        {
            Name = "Black Powder";
            Description = "Combustive agent. Used to craft things that go boom.";
            NewInventoryItemType = InventoryItemType.BLACK_POWDER;
            Stackable = true;
        }
    }
}
