/*
 * Defines a non-stackable key item shown as a strange crystal in the "????????" category, with
 * texture bounds fetched by key.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class XeniteKeystone : InventoryItem
    {
        public XeniteKeystone()
            : base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("asteroid_xenite_keystone"))
        {
            Category = "????????";
            Name = "Strange Crystal";
            Description = "A strange purple crystal composed of an unknown material.";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.XENITE_KEYSTONE;
            // CanDelete is not set here, so it keeps the InventoryItem default.
            IsKeyItem = true;
        }
    }
}
