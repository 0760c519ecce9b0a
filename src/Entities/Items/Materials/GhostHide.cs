/*
 * Defines Ghost Hide, a plain Material on the ghost_hide sprite, stackable and auto-organized
 * under "hunter".
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class GhostHide : Material
    {
        public GhostHide()
            : base("ghost_hide")
        {

            Name = "Ghost Hide";
            Description = "The hide of a class 5 full roaming vapor.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.GHOST_HIDE;
            AutoOrganizeString = "hunter";
        }

    }
}
