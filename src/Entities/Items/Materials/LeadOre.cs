/*
 * Defines lead ore as an Ores.Ore with its display name, description and the LEAD_ORE inventory
 * type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class LeadOre : Ores.Ore
    {

        public LeadOre() : base("ore_lead")
        {
            this.Name = "Lead Ore";
            this.Description = "Ore that can be smelted into lead ingots.";
            this.NewInventoryItemType = InventoryItemType.LEAD_ORE;
        }
    }
}
