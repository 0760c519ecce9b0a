/*
 * Defines the stackable rubber log, the rubber-wood twin of MaterialLog, with fuel 6, the forager
 * tag, and a stone-blade grinder override giving 3 rubbery wood boards.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialRubberLog : Material
    {

        /// <summary>
        /// Shares MaterialLog's description text; only the sprite key, name, inventory type and
        /// grinder output differ.
        /// </summary>
        public MaterialRubberLog() : base("wood_rubber_2")
        {
            this.Name = "Rubber Log";
            this.Description = "A chunk of wood from some tree who was too stupid to get out of the way of your axe!";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.RUBBER_LOG;
            this.FuelValue = 6;
            this.AutoOrganizeString = "forager";

            //OVERRIDE GRINDER ITEMS
            this.AddGrinderOverrideItemDrop(InventoryItemType.RUBBER_WOOD_BOARD, 3, InventoryItemType.GRINDER_BLADE_STONE);
        }
    }
}
