/*
 * Tribal variant using the shield_tankDuglette sprites with wooden straps. It passes its turn2
 * sprite for both turn slots, so both turn poses look alike. It sets no set name, and its damage
 * modifier and weight are zero.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class TribalShield : Shield
    {
        private static string _name = "Tribal Shield";

        public TribalShield() : base(_name, "shield_tankDuglette", "shield_tankDuglette", "shield_tankDuglette_turn2", "shield_tankDuglette_turn2", "shield_tankDuglette_side", "shield_straps_wooden")
        {
            this.NewInventoryItemType = InventoryItemType.TRIBAL_SHIELD;
            this._damageModifier = 0;
            this.Weight = 0;
        }
    }
}
