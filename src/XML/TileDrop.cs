/*
 * One tile drop entry: item type, drop chance and an amount range, stored unchanged by the
 * constructor with no check that min ≤ max.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.XML
{
    class TileDrop
    {
        public InventoryItemType _itemType;
        public float _dropChance;
        public int _dropAmountMin;
        public int _dropAmountMax;
        
        public TileDrop(InventoryItemType itemType, float dropChance, int dropAmountMin, int dropAmountMax)
        {
            _itemType = itemType;
            _dropChance = dropChance;
            _dropAmountMin = dropAmountMin;
            _dropAmountMax = dropAmountMax;
        }
    }
}
