/*
 * Defines Hide, a plain Material on the hide sprite, stackable and auto-organized under "hunter".
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialHide : Material
    {
        public MaterialHide()
            : base("hide")
        {
            Name = "Hide";
            Description = "The hide of an animal with tough leathery skin.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.HIDE;
            AutoOrganizeString = "hunter";
        }
    }
}
