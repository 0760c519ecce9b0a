/*
 * Makes the skull club, a club whose constructor only supplies its config name, sprite names and
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class SkullClub : Club
    {
        public SkullClub() : base("Skull Club", "club_skull", "club_skull", "club")
        {
            this.Name = "Skull Club";
            this.NewInventoryItemType = InventoryItemType.SKULL_CLUB;
        }
    }
}
