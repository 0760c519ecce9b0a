/*
 * Holds the furniture category enum and the base class for furniture items. Each subclass passes a
 * sprite-sheet entry name, and the constructor resolves it against one shared sheet map into the
 * sprite rectangle. It places the item at (0, 0) and marks it as not suckable.
 */
namespace SignsOfLife.Entities.Items.Furniture
{
    public enum FurnitureType
    {
        STAND_ON,
        WALL_FULL,
        WALL_HALF_VERTICAL,
        WALL_HALF_HORIZONTAL,
        INTERACTIVE_UNUSED,

    }
    class FurnitureItem : InventoryItem
    {
        FurnitureType _furnitureType;
        /// <summary>
        /// The map path is static because a constructor's base call can only use static members.
        /// </summary>
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        public FurnitureItem(string sheetItemName) : base(0, 0, ContentHandler.GetCompiledRectangle(_textureMapPath, sheetItemName))
        {
            SuckableType = Entities.Items.SuckableType.NONE;
        }

        public FurnitureType FurnitureType
        { 
            get { return _furnitureType; }
            set { _furnitureType = value; }
        }
    }
}
