/*
 * Bronze shield: passes its name and sprite names to Shield and sets the "Bronze Set" set, its
 * item type, a 0.1 damage modifier and zero weight.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    internal class BronzeShield : Shield
    {
        private static string _name = "Bronze Shield";
        
        public BronzeShield() : base(_name, "shield_bronze", "shield_bronze", "shield_bronze_turn1", "shield_bronze_turn2", "shield_bronze_side", "shield_straps_bronze")
        {
            SetString = "Bronze Set";
            NewInventoryItemType = InventoryItemType.BRONZE_SHIELD;
            _damageModifier = 0.1f;

            Weight = 0;
        }
    }
}
