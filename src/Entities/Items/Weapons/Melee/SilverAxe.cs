/*
 * Makes the silver axe, an axe whose constructor only supplies its name, sprite names and
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class SilverAxe : Axe
    {
        public SilverAxe() : base("Silver Axe", "axe_silver", "axe_silver", "axe")
        {
            this.Name = "Silver Axe";
            this.NewInventoryItemType = InventoryItemType.SILVER_AXE;
        }
    }
}
