/*
 * Defines a non-stackable strange-technology item whose texture bounds are fetched by key.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class PowerCouplingSphere : InventoryItem
    {
        public PowerCouplingSphere()
            : base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("xenoid_carrier_coupling_sphere"))
        {
            Category = "????????";
            Name = "Strange Technology Ball";
            Description = "A strange purple spherical crystal composed of an unknown material.";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.POWER_COUPLING_SPHERE;
            // Unlike the other "????????" items here, this is not a key item, and CanDelete keeps
            // the InventoryItem default.
            IsKeyItem = false;
        }
    }
}
