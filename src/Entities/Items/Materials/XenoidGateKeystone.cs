/*
 * Defines a non-stackable key item shown as a strange alien device in the "????????" category,
 * with texture bounds fetched by key.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class XenoidGateKeystone : InventoryItem
    {
        public XenoidGateKeystone()
            : base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("keyItem_xenoid_gate_keystone"))
        {
            Category = "????????";
            Name = "Strange Alien Device";
            Description = "A strange device of unknown origin.";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.XENOID_GATE_KEYSTONE;
            // CanDelete is not set here, unlike the generator parts, so it keeps the InventoryItem
            // default.
            IsKeyItem = true;
        }
    }
}
