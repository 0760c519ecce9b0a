/*
 * Holds the fixed description of one research entry: its key, the key of the research it requires,
 * the item type it requires and the one it yields, a display name and description, the time
 * required and a category string. The research screen sorts entries by Category and skips
 * duplicates by _key.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
    class ResearchData
    {
        public string _key;
        public int _researchRequiredKey;
        public InventoryItemType _itemRequirdType;
        public InventoryItemType _itemType;
        public string Name;
        public string Description;
        public int _timeRequired;
        public string Category;
        public ResearchData(string key, int researchRequiredKey, InventoryItemType itemRequiredType, InventoryItemType resultItemType, string name,
            string description, int timeRequired, string category)
        {
            _key = key;
            _researchRequiredKey = researchRequiredKey;
            _itemRequirdType = itemRequiredType;
            _itemType = resultItemType;
            Name = name;
            Description = description;
            _timeRequired = timeRequired;
            Category = category;
        }
    }
}
