/*
 * Iron variant of the shield: the base constructor maps each wooden rig sprite to its iron
 * counterpart, and this class joins the Iron Set with a 0.2 damage modifier and zero weight.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Melee.Shields
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SignsOfLife.Entities.Items.Weapons.Melee;
    using SignsOfLife.Maps;

    class IronShield : Shield
    {
        private static string _name = "Iron Shield";

        public IronShield() : base(_name, "shield_iron", "shield_iron", "shield_iron_turn1", "shield_iron_turn2", "shield_iron_side", "shield_straps_iron")
        {
            this.SetString = "Iron Set";
            this.NewInventoryItemType = InventoryItemType.IRON_SHIELD;
            this._damageModifier = 0.2f;
            this.Weight = 0;
        }
    }
}
