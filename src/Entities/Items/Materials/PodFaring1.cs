/*
 * Stackable construction item for the second escape pod faring variant; it sets only sprite
 * bounds, category, name, description and inventory type.
 */
using SignsOfLife.Entities.Items.HeldItems;

namespace SignsOfLife.Entities.Items.Materials
{
    class PodFaring1 : InventoryItem
    {              
        public PodFaring1() : base(0, 0, ContentHandler.GetItemTextureBounds("pod_faring_1"))
        {            
            Category = "Construction";
            Stackable = true;
            Name = "Escape Pod Faring 1";
            Description = "A faring for an escape pod.";
            NewInventoryItemType = InventoryItemType.POD_FARING_1;
        }                                
    }
}
