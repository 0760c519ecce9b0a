/*
 * Defines the ghost claw drop on OrganicMaterial rather than Material, making it stackable and
 * giving it the GHOST_CLAW type and the constructor string "ghost_blade".
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class GhostClaw : OrganicMaterial
    {
        public GhostClaw() : base("ghost_blade")
        {
            this.Name = "Ghost Claw";
            this.Description = "A sharp finger or claw or something that fell off of that weird ghost looking thing when it died.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.GHOST_CLAW;
        }
    }
}
