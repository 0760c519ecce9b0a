namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    /// <summary>
    /// Stands for the energy glove's charge shot in the ammo display once the charge is acquired.
    /// </summary>
    class EnergyGloveUpgrade_Charge : InventoryItem
    {
        public EnergyGloveUpgrade_Charge()
            : base(0, 0, ContentHandler.GetItemTextureBounds("energy_glove_projectile"))
        {
            Name = "Energy Charge";
            NewInventoryItemType = InventoryItemType.ENERGY_GLOVE_CHARGE;
        }
    }
}
