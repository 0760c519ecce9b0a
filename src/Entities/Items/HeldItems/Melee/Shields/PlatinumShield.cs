/*
 * Platinum variant: platinum sprites and straps replace the wooden ones in the shared rig, it
 * joins the Platinum Set, and both its damage modifier and weight are zero.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class PlatinumShield : Shield
    {
        private static string _name = "Platinum Shield";

        public PlatinumShield() : base(_name, "shield_platinum", "shield_platinum", "shield_platinum_turn1", "shield_platinum_turn2", "shield_platinum_side", "shield_straps_platinum")
        {
            this.SetString = "Platinum Set";
            this.NewInventoryItemType = InventoryItemType.PLATINUM_SHIELD;
            this._damageModifier = 0;
            this.Weight = 0;
        }
    }
}
