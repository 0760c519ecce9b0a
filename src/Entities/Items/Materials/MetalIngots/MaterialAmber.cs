/*
 * Defines amber as a stackable material with its sprite, AMBER inventory type, description and the
 * excavator auto-organize tag.
 */
namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialAmber : Material
    {
        public MaterialAmber()
            : base("gem_amber_rough")
        {
            Name = "Amber";
            NewInventoryItemType = InventoryItemType.AMBER;
            Stackable = true;
            AutoOrganizeString = "excavator";
            Description = "Fossilized sap, it is warm to the touch.";
        }
    }
}
