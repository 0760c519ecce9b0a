/*
 * Makes the platinum axe, an axe whose constructor only supplies its name, sprite names and
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class PlatinumAxe : Axe
    {
        public PlatinumAxe() : base("Platinum Axe", "axe_platinum", "axe_platinum", "axe")
        {
            this.Name = "Platinum Axe";
            this.NewInventoryItemType = InventoryItemType.PLATINUM_AXE;
        }
    }
}
