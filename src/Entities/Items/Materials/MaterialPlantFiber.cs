/*
 * Defines stackable plant fiber with fuel value 1. MaterialCorn spawns it at three fibers per cob
 * when the cob is used.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    class MaterialPlantFiber : Material
    {

        public MaterialPlantFiber() : base("plant_fibers")
        {
            this.Name = "Plant Fiber";
            this.Description = "Strips of tough fiber from a plant.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.PLANT_FIBER;
            this.FuelValue = 1;
            this.AutoOrganizeString = "forager";
        }
    }
}
