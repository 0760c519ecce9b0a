/*
 * Silver variant: silver sprites and straps replace the wooden ones in the shared rig, it joins
 * the Silver Set, and it uses a 0.05 damage modifier with zero weight.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class SilverShield : Shield
    {
        private static string _name = "Silver Shield";

        public SilverShield() : base(_name, "shield_silver", "shield_silver", "shield_silver_turn1", "shield_silver_turn2", "shield_silver_side", "shield_straps_silver")
        {
            this.SetString = "Silver Set";
            this.NewInventoryItemType = InventoryItemType.SILVER_SHIELD;
            this._damageModifier = 0.05f;
            this.Weight = 0;
        }
    }
}
