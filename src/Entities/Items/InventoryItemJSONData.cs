namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// Information about an item - stored within the item's json file.
    /// </summary>
    internal class InventoryItemJSONData
    {
        /// <summary>
        /// A unique string identifier for the item, which must be unique across all items.
        /// </summary>
        public string UniqueIdentifier { get; set; }

        /// <summary>
        /// The path for the overall item inventory sprite sheet
        /// </summary>
        public string InventorySpriteSheetPath { get; set; }

        /// <summary>
        /// The map file for the item inventory sprite sheet.
        /// </summary>
        public string InventorySpriteSheetMapPath { get; set; }

        /// <summary>
        /// The name of the sprite in the item inventory sprite sheet that will be used to render the item in the inventory
        /// </summary>
        public string InventorySpriteName { get; set; }

        /// <summary>
        /// The display name of the item
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A description of the item
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The category of the item
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Determines whether or not this item can stack with similar items
        /// </summary>
        public bool Stackable { get; set; }

    }
}
