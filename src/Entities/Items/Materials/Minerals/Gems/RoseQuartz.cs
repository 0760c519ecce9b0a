/*
 * Rose quartz gem family that resets the EQUIP_ARMOR cursor set by Gem back to NULL.
 */
namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class RoseQuartz : Gem {
        public RoseQuartz(string itemName) : base(itemName) {
            Description = "A fabulous pink gem.";
            InventoryCursorOverrideType = CursorType.NULL;
            
        }

    }
}
