/*
 * Jewel variant: its sprites and jewel straps replace the wooden ones in the shared rig, it joins
 * the Gem Set, and both its damage modifier and weight are zero.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class JewelShield : Shield
    {
        private static string _name = "Jewel Shield";

        public JewelShield() : base(_name, "shield_jewel", "shield_jewel", "shield_jewel_turn1", "shield_jewel_turn2", "shield_jewel_side", "shield_straps_jewel")
        {
            this.SetString = "Gem Set";
            this.NewInventoryItemType = InventoryItemType.JEWEL_SHIELD;
            this._damageModifier = 0;
            this.Weight = 0;
        }
    }
}
