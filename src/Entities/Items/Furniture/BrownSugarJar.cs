/*
 * A plain furniture item that only sets its sprite-sheet entry, display name, description and
 * inventory type.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class BrownSugarJar : FurnitureItem
    {
        public BrownSugarJar() : base("jar_brown_sugar")
        {
            Name = "Brown Sugar Jar";
            Description = "A jar containing brown sugar.";
            NewInventoryItemType = InventoryItemType.BROWN_SUGAR_JAR;
        }
    }
}
