/*
 * Defines the Dog Treat item in the Misc category, with its sprite, name and item type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class DogTreat : InventoryItem
    {
        public DogTreat() : base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("dog_treat"))
        {
            Category = "Misc";
            Name = "Dog Treat";
            NewInventoryItemType = InventoryItemType.DOG_TREAT;
        }
    }
}
