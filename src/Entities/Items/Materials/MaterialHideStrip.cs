/*
 * Defines Hide Strip, a plain Material drawn with the plant_fibers texture key, stackable and
 * auto-organized under "hunter".
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialHideStrip : Material
    {
        public MaterialHideStrip()
            : base("plant_fibers")
        {
            Name = "Hide Strip";
            Description = "A strip of leathery hide.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.HIDE_STRIP;
            AutoOrganizeString = "hunter";
        }
    }
}
