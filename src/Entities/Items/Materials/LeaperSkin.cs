/*
 * Defines the Rubbery Skin organic material on the rubbery_skin sprite, stackable as LEAPER_SKIN.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class LeaperSkin : OrganicMaterial
    {
        public LeaperSkin()
            : base("rubbery_skin")
        {
            Name = "Rubbery Skin";
            Description = "A purple, rubbery skin.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.LEAPER_SKIN;
        }
    }
}
