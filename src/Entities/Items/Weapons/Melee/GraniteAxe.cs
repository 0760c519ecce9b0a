/*
 * Makes the granite axe, an axe whose constructor only supplies its name, sprite names and
 * inventory type.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    class GraniteAxe : Axe
    {
        public GraniteAxe() : base("Granite Axe", "axe_granite", "axe_granite", "axe")
        {
            this.Name = "Granite Axe";
            this.NewInventoryItemType = InventoryItemType.GRANITE_AXE;
        }
    }
}
