/*
 * Wooden variant: its replacement names equal the defaults, so every rig sprite maps to itself. It
 * keeps WOODEN_SHIELD, which makes PlayHit choose the wood block sound, and it uses a 0.5 damage
 * modifier.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class WoodenShield : Shield
    {
        private static string _name = "Wooden Shield";

        public WoodenShield() : base(_name, "shield_wooden", "shield_wooden", "shield_wooden_turn1", "shield_wooden_turn2", "shield_wooden_side", "shield_straps_wooden")
        {
            this.NewInventoryItemType = InventoryItemType.WOODEN_SHIELD;
            this._damageModifier = 0.5f;
            this.Weight = 0;
        }
    }
}
