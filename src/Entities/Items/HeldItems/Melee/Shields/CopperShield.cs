/*
 * Copper shield: passes its name and sprite names to Shield and sets the "Copper Set" set, its
 * item type, a 0.3 damage modifier and zero weight.
 */
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    internal class CopperShield : Shield
    {
        private static string _name = "Copper Shield";
        
        public   CopperShield() : base(_name, "shield_copper", "shield_copper", "shield_copper_turn1", "shield_copper_turn2", "shield_copper_side", "shield_straps_copper")
        {
            SetString = "Copper Set";
            NewInventoryItemType = InventoryItemType.COPPER_SHIELD;
            _damageModifier = 0.3f;

            Weight = 0;
        }
    }
}
