namespace SignsOfLife.Entities.Items.HeldItems.Consumables.Potions
{
    /// <summary>
    /// A drink in a tonic vessel: it is drunk rather than eaten, and the empty vessel goes back
    /// into the inventory.
    /// </summary>
    abstract class ConsumablePotion : Consumable
    {
        public ConsumablePotion(string itemSpriteName, float fullnessRequired) : base(itemSpriteName, fullnessRequired)
        {
            _consumeAction = ConsumeAction.DRINK;
        }

        protected override void Consume()
        {
            PlayerEntity playerEntity = _curPlayerEntity;
            base.Consume();
            if (playerEntity != null && NewInventoryItemType != InventoryItemType.VESSEL_EMPTY)
            {
                InventoryItem emptyVessel = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.VESSEL_EMPTY);
                if (emptyVessel != null)
                {
                    playerEntity.GetInventory().AddItemAutoStackRandom(emptyVessel, false);
                }
            }
        }
    }
}
