/*
 * Makes the bronze axe, an axe whose constructor only supplies its name, sprite names and
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class BronzeAxe : Axe
    {
        public BronzeAxe() : base("Bronze Axe", "axe_bronze", "axe_bronze", "axe")
        {
            this.Name = "Bronze Axe";
            this.NewInventoryItemType = InventoryItemType.BRONZE_AXE;
        }
    }
}
