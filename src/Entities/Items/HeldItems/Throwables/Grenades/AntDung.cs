namespace SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades
{
    /// <summary>
    /// A clump of dried ant dung: it burns as fuel, and a thrown clump smacks whatever it hits.
    /// </summary>
    class AntDung : Throwable
    {
        public AntDung() : base("ant_dung")
        {
            Name = "Ant Dung";
            Description = "A dry, crumbly clump left behind by ants. It burns surprisingly well.";
            Stackable = true;
            AutoOrganizeString = "forager";
            NewInventoryItemType = InventoryItemType.ANT_DUNG;
            FuelValue = 2;
            MinDamage = 1;
            MaxDamage = 1;
            _hitsMobs = true;
        }
    }
}
