/*
 * Defines a non-stackable generator part whose description ties it to the beryllium sphere; like
 * that part, it is a key item with deletion disabled.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class StabilizerPlate : InventoryItem
    {
        public StabilizerPlate()
			: base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("pioneer_generator_stabilizer_plate"))
        {
            Category = "Generator Parts";
            Name = "Stabilizer Plate";
            Description = "A plate that is used in power generators to stabilize a beryllium sphere.";
            Stackable = false;
            NewInventoryItemType = InventoryItemType.STABILIZER_PLATE;
			IsKeyItem = true;
			CanDelete = false;
        }
    }
}
