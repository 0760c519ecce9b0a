/*
 * Declares platinum arm armor through the ArmArmor overload that takes only male upper-arm
 * textures; front and back arms share platinum_upperarm and no female variants are passed.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatinumArms : ArmArmor
    {
        private static string _itemName = "Platinum Arms";
        private static InventoryItemType _itemType = InventoryItemType.PLATINUM_ARMS;
        private static string _textureName = "platinum_arms";
        private static string _frontUpperArmTextureName = "platinum_upperarm";
        private static string _backUpperArmTextureName = "platinum_upperarm";

        public PlatinumArms() : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
