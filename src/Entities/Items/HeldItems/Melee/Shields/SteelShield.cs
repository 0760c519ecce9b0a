/*
 * Steel variant: steel sprites and straps replace the wooden ones in the shared rig, it joins the
 * Steel Set, and both its damage modifier and weight are zero.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class SteelShield : Shield
    {
        private static string _name = "Steel Shield";

        public SteelShield() : base(_name, "shield_steel", "shield_steel", "shield_steel_turn1", "shield_steel_turn2", "shield_steel_side", "shield_straps_steel")
        {
            this.SetString = "Steel Set";
            this.NewInventoryItemType = InventoryItemType.STEEL_SHIELD;
            this._damageModifier = 0;
            this.Weight = 0;
        }
    }
}
