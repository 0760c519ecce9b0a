/*
 * Defines the Strange Purple Sphere as an InventoryItem on the xenite_claw_sphere sprite. It is
 * both stackable and a key item, and its category shows as question marks.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// High tech alien device - an orb made of Xenite
    /// </summary>
    internal class XeniteClawSphere : InventoryItem
    {
        public XeniteClawSphere()
            : base(0, 0, ContentHandler.GetItemTextureBounds("xenite_claw_sphere"))
        {
            Category = "????????";
            Name = "Strange Purple Sphere";
            Description = "A strange purple spherical crystal composed of an unknown material.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.XENITE_CLAW_SPHERE;
            IsKeyItem = true;
        }
    }
}
