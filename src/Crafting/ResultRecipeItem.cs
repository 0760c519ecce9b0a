/*
 * One output of a recipe: item type and amount are fixed at construction and read-only, while
 * public fields for a static prefab type, block ID and fluid type string can be set afterwards.
 */
using SignsOfLife.Entities.Items;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Crafting
{
    internal class ResultRecipeItem
    {
        private InventoryItemType _inventoryItemType;
        public StaticPrefabType StaticPrefabType;
        private int _amount;
        /// <summary>
        /// Defaults to -1 rather than 0.
        /// </summary>
        public int _blockID = -1;
        public string FluidTypeString;

        public ResultRecipeItem(InventoryItemType inventoryItemType, int amount)
        {
            _inventoryItemType = inventoryItemType;
            _amount = amount;
        }

        public InventoryItemType InventoryItemType
        {
            get
            {
                return _inventoryItemType;
            }
        }

        public int Amount
        {
            get
            {
                return _amount;
            }
        }
    }
}
