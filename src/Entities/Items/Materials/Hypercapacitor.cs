/*
 * Defines a non-stackable generator part built like the other generator parts here: texture bounds
 * fetched by key, flagged as a key item, and deletion disabled.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class Hypercapacitor : InventoryItem
    {
        public Hypercapacitor()
			: base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("pioneer_generator_hypercapacitor"))
        {
            Category = "Generator Parts";
            Name = "Hypercapacitor";
            Description = "An electrical device that can store an extremely large amount of power for a short time. Used in power generators.";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.HYPERCAPACITOR;
			IsKeyItem = true;
			CanDelete = false;
        }
    }
}
