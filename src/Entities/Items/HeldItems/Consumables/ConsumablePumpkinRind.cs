namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    /// <summary>
    /// A piece of a smashed pumpkin: still edible, if not very filling.
    /// </summary>
    class ConsumablePumpkinRind : Consumable
    {
        public ConsumablePumpkinRind() : base("food_pumpkin_rind", 0.05f)
        {
            Name = "Pumpkin Rind";
            Description = "A chunk of pumpkin shell with some flesh still stuck to it.";
            Stackable = true;
            AutoOrganizeString = "forager";
            NewInventoryItemType = InventoryItemType.PUMPKIN_RIND;
        }
    }
}
