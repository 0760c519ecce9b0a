/*
 * Base for materials: it resolves texture bounds from the sprite name, sets the category
 * "materials" and makes the item stealable.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class Material : InventoryItem
    {
        public Material(string name) : base(0, 0, ContentHandler.GetItemTextureBounds(name))
        {
            this.Category = "materials";
            this.Stealable = true;
        }
    }
}
