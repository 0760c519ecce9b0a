/*
 * Declares plated hide arm armor by passing ArmArmor its inventory texture, display name, then
 * front and back upper-arm textures for male players followed by the female pair.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatedHideArms : ArmArmor
    {
        private static string _itemName = "Plated Hide Arms";
        private static InventoryItemType _itemType = InventoryItemType.PLATED_HIDE_ARMS;
        private static string _textureName = "plated_hide_arms";
        private static string _frontUpperArmTextureName = "plated_hide_upperarm";
        private static string _backUpperArmTextureName = "plated_hide_upperarm";
        private static string _femaleFrontUpperArmTextureName = "plated_hide_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "plated_hide_upperarm_female";

        /// <summary>
        /// Front and back arms share one texture per gender, so both arms draw identically.
        /// </summary>
        public PlatedHideArms() : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
