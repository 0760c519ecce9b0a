/*
 * Declares the prototype mining suit gloves: icon, male and female hand-animation textures, name,
 * and front and back forearms per gender, front and back sharing a texture. Equipping them also
 * triggers the full-set check in PrototypeMiningSuitTorso, so any piece can be the one that
 * completes the suit.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PrototypeMiningSuitGloves : GloveArmor
    {
        private static string _armorPieceName = "Prototype Mining Suit Gloves";
        private static InventoryItemType _itemType = InventoryItemType.PROTOTYPE_MINING_SUIT_GLOVES;
        private const string _itemTextureName = "vintage_mining_gloves";
        private static string _itemAnimationTextureName = "vintage_mining_glove";
        private static string _femaleItemAnimationTextureName = "vintage_mining_glove_female";
        private static string _frontLowerArmTextureName = "vintage_mining_forearm", _backLowerArmTextureName = "vintage_mining_forearm";
        private static string _femaleFrontLowerArmTextureName = "vintage_mining_forearm_female", _femaleBackLowerArmTextureName = "vintage_mining_forearm_female";

        public PrototypeMiningSuitGloves() : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            base.equipPlayer(playerEntity, notifyNetwork);

            // Called after the base equip; the check itself decides whether the suit is complete,
            // so this override needs no logic of its own.
            PrototypeMiningSuitTorso.CheckPlayerFullyEquipped(playerEntity);
        }
    }
}
