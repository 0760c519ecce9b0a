/*
 * Declares the prototype mining suit legs, passing LegArmor the inventory texture, name, and
 * pelvis plus front and back thigh textures for male players, then the female set, which here
 * includes a separate female pelvis. Equipping also runs the suit's full-set check.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PrototypeMiningSuitLegs : LegArmor
    {
        private static string _itemName = "Prototype Mining Suit Legs";
        private static InventoryItemType _itemType = InventoryItemType.PROTOTYPE_MINING_SUIT_LEGS;
        private static string _textureName = "vintage_mining_legs";
        private static string _pelvisTextureName = "vintage_mining_pelvis";
        private static string _frontUpperlegTextureName = "vintage_mining_thigh";
        private static string _backUpperlegTextureName = "vintage_mining_thigh";
        private static string _femalePelvisTextureName = "vintage_mining_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "vintage_mining_thigh_female";
        private static string _femaleBackUpperlegTextureName = "vintage_mining_thigh_female";

        public PrototypeMiningSuitLegs() : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            base.equipPlayer(playerEntity, notifyNetwork);

            // Runs after the base equip so the check reads the updated equipment; the flag set
            // inside the check limits the dialogue and recipe unlock to once per player.
            PrototypeMiningSuitTorso.CheckPlayerFullyEquipped(playerEntity);
        }
    }
}
