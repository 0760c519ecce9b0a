/*
 * Declares plated hide leg armor for LegArmor: inventory texture and name, then pelvis, front
 * thigh and back thigh textures for male players followed by the female set. The pelvis texture is
 * the same for both genders, while each gender's thighs share one texture front and back.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatedHideLegs : LegArmor
    {
        private static string _itemName = "Plated Hide Legs";
        private static InventoryItemType _itemType = InventoryItemType.PLATED_HIDE_LEGS;
        private static string _textureName = "plated_hide_legs", _pelvisTextureName = "plated_hide_pelvis", _frontUpperlegTextureName = "plated_hide_thigh", _backUpperlegTextureName = "plated_hide_thigh";
        private static string _femalePelvisTextureName = "plated_hide_pelvis", _femaleFrontUpperlegTextureName = "plated_hide_thigh_female", _femaleBackUpperlegTextureName = "plated_hide_thigh_female";

        public PlatedHideLegs() : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
