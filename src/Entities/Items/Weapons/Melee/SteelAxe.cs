/*
 * Makes the steel axe; its constructor only supplies name, sprite names and inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class SteelAxe : Axe
    {
        public SteelAxe() : base("Steel Axe", "axe_steel", "axe_steel", "axe")
        {
            this.Name = "Steel Axe";
            this.NewInventoryItemType = InventoryItemType.STEEL_AXE;
        }
    }
}
