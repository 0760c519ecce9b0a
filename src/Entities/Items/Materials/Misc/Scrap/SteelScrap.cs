/*
 * Defines steel scrap under inventory type SCRAP_STEEL_0. It sets no Stackable value, so it stays
 * non-stackable as Scrap leaves it.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class SteelScrap : Scrap
    {
        public SteelScrap()
            : base("steel_scrap")
        {
            Name = "Steel Scrap";
            Description = "A hunk of scrap steel. It can be melted down and reforged back into a steel ingot in a smelting furnace.";
            NewInventoryItemType = InventoryItemType.SCRAP_STEEL_0;
        }
    }
}
