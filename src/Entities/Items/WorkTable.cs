namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A work table: placed near the player, the materials stored on it count toward what the
    /// build window can use.
    /// </summary>
    class WorkTable : ContainerItem
    {
        public WorkTable() : base(0, 0, new ChestContainer(100, 100), ContentHandler.GetItemTextureBounds("work_table"))
        {
            Name = "Work Table";
            Description = "A sturdy table to work at. Materials kept on it can be used for building while you are close by.";
            Category = "furniture";
            NewInventoryItemType = InventoryItemType.WORK_TABLE;
            StandOn = true;
            StandOnOptional = true;
            WorldCursorOverrideType = CursorType.USE;
        }
    }
}
