/*
 * Defines the Ant Queen Claw Section organic material on the ant_queen_claw_section sprite,
 * stackable, with inventory type ANT_QUEEN_CLAW_SECTION.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialAntQueenClawSection : OrganicMaterial
    {
        public MaterialAntQueenClawSection()
            : base("ant_queen_claw_section")
        {
            Name = "Ant Queen Claw Section";
            Description = "A section of the ant queen's claw, maybe you can find a use for this gross thing!";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.ANT_QUEEN_CLAW_SECTION;
        }
    }
}
