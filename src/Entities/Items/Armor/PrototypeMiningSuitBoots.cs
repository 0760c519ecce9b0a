/*
 * Declares the prototype mining suit boots with separate male and female boot and lower-leg
 * textures. Like every prototype suit piece, its equip override hands the player to
 * PrototypeMiningSuitTorso.CheckPlayerFullyEquipped, which acts only once the whole seven-piece
 * set is worn.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PrototypeMiningSuitBoots : BootArmor
    {
        private static string _itemName = "Prototype Mining Suit Boots";
        private static InventoryItemType _itemType = InventoryItemType.PROTOTYPE_MINING_SUIT_BOOTS;
        private static string _itemTextureName = "vintage_mining_boots";
        private static string _textureName = "vintage_mining_boot";
        private static string _femaleTextureName = "vintage_mining_boot_female";
        private static string _frontLowerlegTextureName = "vintage_mining_lowerleg";
        private static string _backLowerlegTextureName = "vintage_mining_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "vintage_mining_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "vintage_mining_lowerleg_female";

        public PrototypeMiningSuitBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            base.equipPlayer(playerEntity, notifyNetwork);

            // Placed after the base call so the set check runs against the updated equipment;
            // equipping the boots last is enough to complete the set.
            PrototypeMiningSuitTorso.CheckPlayerFullyEquipped(playerEntity);
        }
    }
}
