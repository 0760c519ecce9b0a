namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    /// <summary>
    /// Makes the wooden club, a club whose constructor only supplies its config name, sprite names
    /// and inventory type.
    /// </summary>
    class WoodenClub : Club
    {
        public WoodenClub() : base("Wooden Club", "club_wood", "club_wood", "club")
        {
            this.Name = "Wooden Club";
            this.NewInventoryItemType = InventoryItemType.WOODEN_CLUB;
        }
    }
}
