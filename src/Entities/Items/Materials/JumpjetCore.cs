/*
 * Defines the Jumpjet Core inventory item with its sprite, name, description and item type, and
 * adds no behaviour of its own.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class JumpjetCore : InventoryItem
    {
        public JumpjetCore()
            : base(0, 0, ContentHandler.GetItemTextureBounds("jumpjet_core"))
        {
            Name = "Jumpjet Core";
            Description = "This appears to be some sort of energy core, perhaps you could use it for something useful.";
            
            NewInventoryItemType = InventoryItemType.JUMPJET_CORE;
        }

    }
}
