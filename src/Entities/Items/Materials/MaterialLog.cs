/*
 * Defines the stackable log with fuel value 6, the forager auto-organize tag, and a stone-blade
 * grinder override that yields 3 wood boards.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialLog : Material
    {

        /// <summary>
        /// The sprite key "wood_0" picks the texture through Material's bounds lookup.
        /// </summary>
        public MaterialLog() : base("wood_0")
        {
            this.Name = "Log";
            this.Description = "A chunk of wood from some tree who was too stupid to get out of the way of your axe!";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.LOG;
            // Fuel is 6 per log, so six sticks at fuel 1 each burn for the same total.
            this.FuelValue = 6;
            this.AutoOrganizeString = "forager";

            //OVERRIDE GRINDER ITEMS
            this.AddGrinderOverrideItemDrop(InventoryItemType.WOOD_BOARD, 3, InventoryItemType.GRINDER_BLADE_STONE);
        }
    }
}
