/*
 * Declares platinum gloves through the GloveArmor overload with a single hand-animation texture
 * (platinum_hand) and no female forearms: icon, animation texture, name, then the forearm texture
 * shared by front and back.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatinumGloves : GloveArmor
    {
        private static string _armorPieceName = "Platinum Gloves";
        private static InventoryItemType _itemType = InventoryItemType.PLATINUM_GLOVES;
        private static string _itemTextureName = "platinum_gloves";
        private static string _itemAnimationTextureName = "platinum_hand";
        private static string _frontLowerArmTextureName = "platinum_forearm";
        private static string _backLowerArmTextureName = "platinum_forearm";

        public PlatinumGloves() : base(_itemTextureName, _itemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
