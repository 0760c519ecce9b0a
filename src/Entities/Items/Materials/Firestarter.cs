namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// Goes in the firestarter slot of a campfire, furnace or oven; lighting the fire does not use
    /// it up.
    /// </summary>
    class Firestarter : Material
    {

        public Firestarter() : base("firestarter")
        {
            this.Name = "Firestarter";
            this.Description = "Strikes a spark. Put it in the utility slot of a campfire or furnace to light the fuel.";
            this.NewInventoryItemType = InventoryItemType.FIRESTARTER;
        }
    }
}
