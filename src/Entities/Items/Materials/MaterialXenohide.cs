/*
 * Defines Xenohide, a plain Material rather than an organic one, on the xenohide sprite, stackable
 * and auto-organized under "hunter".
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialXenohide : Material
    {
        public MaterialXenohide()
            : base("xenohide")
        {

            Name = "Xenohide";
            Description = "Some greyish purple bit of flesh that was jostled loose from some creature during its death throes. It isn't that it smells bad, it just smells wrong somehow.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.XENOHIDE;
            AutoOrganizeString = "hunter";
        }

    }
}
