/*
 * Declares the prototype mining suit arms, one of the seven pieces that
 * PrototypeMiningSuitTorso.CheckPlayerFullyEquipped looks for. Construction matches the other arm
 * armor, with female upper-arm textures; equipping also runs the full-set check.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PrototypeMiningSuitArms : ArmArmor
    {
        private static string _itemName = "Prototype Mining Suit Arms";
        private static InventoryItemType _itemType = InventoryItemType.PROTOTYPE_MINING_SUIT_ARMS;
        private static string _textureName = "vintage_mining_arms";
        private static string _frontUpperArmTextureName = "vintage_mining_upperarm";
        private static string _backUpperArmTextureName = "vintage_mining_upperarm";
        private static string _femaleFrontUpperArmTextureName = "vintage_mining_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "vintage_mining_upperarm_female";

        public PrototypeMiningSuitArms() : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            base.equipPlayer(playerEntity, notifyNetwork);

            // Runs after base.equipPlayer so the check sees the equipment as the base left it; if
            // any of the seven slots holds something else, the check returns without effect.
            PrototypeMiningSuitTorso.CheckPlayerFullyEquipped(playerEntity);
        }
    }
}
