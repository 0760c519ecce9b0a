/*
 * Makes the copper axe, an axe whose constructor only supplies its name, sprite names and
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class CopperAxe : Axe
    {
        public CopperAxe() : base("Copper Axe", "axe_copper", "axe_copper", "axe")
        {
            this.Name = "Copper Axe";
            this.NewInventoryItemType = InventoryItemType.COPPER_AXE;
        }
    }
}
