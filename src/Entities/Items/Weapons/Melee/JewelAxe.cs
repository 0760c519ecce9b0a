/*
 * Makes the jewel axe; its constructor only supplies name, sprite names and inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class JewelAxe : Axe
    {
        public JewelAxe() : base("Jewel Axe", "axe_jewel", "axe_jewel", "axe")
        {
            this.Name = "Jewel Axe";
            this.NewInventoryItemType = InventoryItemType.JEWEL_AXE;
        }
    }
}
