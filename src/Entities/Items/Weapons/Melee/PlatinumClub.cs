/*
 * Makes the platinum club, a club whose constructor only supplies its config name, sprite names
 * and inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class PlatinumClub : Club
    {
        public PlatinumClub() : base("Platinum Club", "club_platinum", "club_platinum", "club")
        {
            this.Name = "Platinum Club";
            this.NewInventoryItemType = InventoryItemType.PLATINUM_CLUB;
        }
    }
}
