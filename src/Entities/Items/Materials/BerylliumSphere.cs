/*
 * Defines a non-stackable generator part. Its constructor looks up texture bounds by key and marks
 * the item as a key item that cannot be deleted.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class BerylliumSphere
        : InventoryItem
    {
        public BerylliumSphere()
			: base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("pioneer_generator_beryllium_sphere"))
        {
            Category = "Generator Parts";
            Name = "Beryllium Sphere";
            Description = "A sphere of beryllium that can be used in a power generator.";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.BERYLLIUM_SPHERE;
			IsKeyItem = true;
			CanDelete = false;
        }
    }
}
