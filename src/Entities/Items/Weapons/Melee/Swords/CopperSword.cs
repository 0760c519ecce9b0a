/*
 * Copper sword variant: the constructor sets its name and inventory type, and equipping it runs
 * the base sword setup, then hides the player's back arm.
 */
namespace SignsOfLife.Entities.Items.Weapons.Melee.Swords
{
    class CopperSword : Sword
    {
        public CopperSword() : base("Copper Sword", "sword_copper", "sword_copper", "sword")
        {
            Name = "Copper Sword";
            NewInventoryItemType = InventoryItemType.COPPER_SWORD;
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
