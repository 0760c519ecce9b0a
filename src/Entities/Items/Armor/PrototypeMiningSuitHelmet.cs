/*
 * Declares the prototype mining suit helmet with male and female textures; besides _DrawSkinUnder
 * and HidesHair, it is the only helmet here that also sets HidesFacialHair. Equipping it runs the
 * suit's full-set check.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PrototypeMiningSuitHelmet : HelmetArmor
    {
        private static string _itemName = "Prototype Mining Suit Helmet";
        private static InventoryItemType _itemType = InventoryItemType.PROTOTYPE_MINING_SUIT_HELMET;
        private static string _textureName = "vintage_mining_helmet";
        private static string _femaleTextureName = "vintage_mining_helmet_female";

        public PrototypeMiningSuitHelmet() : base(_textureName, _femaleTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            HidesHair = true;
            HidesFacialHair = true;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            base.equipPlayer(playerEntity, notifyNetwork);

            // The set check runs only after the base equip has completed.
            PrototypeMiningSuitTorso.CheckPlayerFullyEquipped(playerEntity);
        }
    }
}
