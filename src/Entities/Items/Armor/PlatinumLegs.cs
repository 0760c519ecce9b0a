/*
 * Declares platinum leg armor through the LegArmor overload with only male textures: inventory
 * texture, name, pelvis, then platinum_thigh reused for both front and back upper legs.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatinumLegs : LegArmor
    {
        private static string _itemName = "Platinum Legs";
        private static InventoryItemType _itemType = InventoryItemType.PLATINUM_LEGS;
        private static string _textureName = "platinum_legs";
        private static string _pelvisTextureName = "platinum_pelvis";
        private static string _frontUpperlegTextureName = "platinum_thigh";
        private static string _backUpperlegTextureName = "platinum_thigh";

        public PlatinumLegs() : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
