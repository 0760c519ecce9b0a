/*
 * Steel spear variant that only sets its name and inventory type over the Spear base.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee.Swords
{
    class SteelSpear : Spear
    {
        public SteelSpear() : base("Steel Spear", "spear_steel", "spear_steel", "spear")
        {
            Name = "Steel Spear";
            NewInventoryItemType = InventoryItemType.STEEL_SPEAR;
        }
    }
}
