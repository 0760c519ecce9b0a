/*
 * Sword shown as Razor Leaf Sword: its constructor sets that name and its inventory type, and
 * equipping runs the base sword setup, then hides the player's back arm.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee.Swords
{
    class FlancerSword : Sword
    {
        public FlancerSword() : base("Razor Leaf Sword", "sword_flancer", "sword_flancer", "sword")
        {
            Name = "Razor Leaf Sword";
            NewInventoryItemType = InventoryItemType.FLANCER_SWORD;
        }

        public override void Equipped(PlayerEntity playerEntity)
        {
            base.Equipped(playerEntity);
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_back");
        }
    }
}
