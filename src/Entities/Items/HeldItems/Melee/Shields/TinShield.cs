/*
 * Tin variant: tin sprites and straps replace the wooden ones, it joins the Tin Set, and its 0.1
 * damage modifier equals the base default.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class TinShield : Shield
    {
        private static string _name = "Tin Shield";

        public TinShield() : base(_name, "shield_tin", "shield_tin", "shield_tin_turn1", "shield_tin_turn2", "shield_tin_side", "shield_straps_tin")
        {
            this.SetString = "Tin Set";
            this.NewInventoryItemType = InventoryItemType.TIN_SHIELD;
            this._damageModifier = 0.1f;
            this.Weight = 0;
        }
    }
}
