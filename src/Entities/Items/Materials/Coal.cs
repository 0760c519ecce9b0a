/*
 * Defines coal as an Ores.Ore with a fuel value of 20, the same as MaterialCharcoal and double
 * that of sap.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class Coal : Ores.Ore
    {

        public Coal() : base("coal")
        {
            this.Name = "Coal";
            this.Description = "Fossilized carbon, contains a good amount of energy.";
            this.NewInventoryItemType = InventoryItemType.COAL;
            this.FuelValue = 20;
        }
    }
}
