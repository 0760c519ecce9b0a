/*
 * Base for landing pod scrap pieces: takes a sprite name, sets a shared description, and registers
 * PLASTIC and IRON_INGOT grinder drops tied to the stone grinder blade for every subclass.
 */
namespace SignsOfLife.Entities.Items.Materials.Misc.Scrap
{
    internal class PodScrap : Scrap
    {
        public PodScrap(string spriteName) 
            : base(spriteName)
        {
            Description = "A busted up chunk of your Landing Pod. Useful materials can be reclaimable by using a Material Grinder.";
            AddGrinderOverrideItemDrop(InventoryItemType.PLASTIC, 4, InventoryItemType.GRINDER_BLADE_STONE);
            AddGrinderOverrideItemDrop(InventoryItemType.IRON_INGOT, 2, InventoryItemType.GRINDER_BLADE_STONE);
        }
    }
}
