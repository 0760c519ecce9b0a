namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A sealed package recovered from the ant waste: a story key item.
    /// </summary>
    class SDSPackage : InventoryItem
    {
        public SDSPackage() : base(0, 0, ContentHandler.GetItemTextureBounds("sds_package"))
        {
            Name = "SDS Package";
            Description = "A sealed supply package, battered but intact. Someone will want this back.";
            Category = "keyitems";
            NewInventoryItemType = InventoryItemType.SDS_PACKAGE;
            IsKeyItem = true;
            Stackable = false;
            CanDelete = false;
        }
    }
}
