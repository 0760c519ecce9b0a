/*
 * Makes the iron axe; its constructor only supplies name, sprite names and inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class IronAxe : Axe
    {
        public IronAxe() : base("Iron Axe", "axe_iron", "axe_iron", "axe")
        {
            this.Name = "Iron Axe";
            this.NewInventoryItemType = InventoryItemType.IRON_AXE;
        }
    }
}
