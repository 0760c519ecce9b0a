/*
 * Pairs one ResearchData with player-side state: whether its required item is matched, preset to
 * true when no item is required, and a new item of the result type that the research screen lays
 * out and draws as the icon.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Prefabs.StaticPrefabs.PioneerStation.ComputerScreens
{
    class ResearchProgress
    {
        public ResearchData _researchData;
        public bool _matchedItem;
        public InventoryItem _item;

        public ResearchProgress(ResearchData researchData)
        {
            _researchData = researchData;
            if (_researchData._itemRequirdType == global::SignsOfLife.Entities.Items.InventoryItemType.NONE)
            {
                _matchedItem = true;
            }

            _item = InventoryItemHandler.GetNewItemByItemType(researchData._itemType);
        }

        /// <summary>
        /// Sets the player's ResearchChanged flag only on an actual change; the research screen's
        /// Update reads and clears that flag.
        /// </summary>
        public void SetMatchedItem(bool matched)
        {
            if (matched != _matchedItem)
            {
                _matchedItem = matched;
                if (SpaceGame._playerEntity != null)
                {
                    SpaceGame._playerEntity.ResearchChanged = true;
                }
            }
        }

        public bool GetMatchedItem()
        {
            return _matchedItem;
        }
    }
}
