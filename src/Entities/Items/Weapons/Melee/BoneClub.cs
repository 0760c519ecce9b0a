/*
 * Makes the bone club, whose constructor only supplies its config name, sprite names and inventory
 * type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class BoneClub : Club
    {
        public BoneClub() : base("Bone Club", "club_bone", "club_bone", "club")
        {
            this.Name = "Bone Club";
            this.NewInventoryItemType = InventoryItemType.BONE_CLUB;
        }
    }
}
