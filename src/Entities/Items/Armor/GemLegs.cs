/*
 * Defines the gem leg armor as a LegArmor from static constants: a pelvis texture and a thigh
 * texture shared by both legs, each with a female variant, plus an inventory icon.
 */
using System.Runtime.Serialization;

namespace SignsOfLife.Entities.Items.Armor
{
    [DataContract(Name = "GemLegs", Namespace = "")]
    internal class GemLegs : LegArmor
    {
        private static string _itemName = "Gem Legs";
        private static InventoryItemType _itemType = InventoryItemType.GEM_LEGS;
        private static string _textureName = "jewel_legs";
        private static string _pelvisTextureName = "jewel_pelvis";
        private static string _frontUpperlegTextureName = "jewel_thigh";
        private static string _backUpperlegTextureName = "jewel_thigh";
        private static string _femalePelvisTextureName = "jewel_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "jewel_thigh_female";
        private static string _femaleBackUpperlegTextureName = "jewel_thigh_female";

        /// <summary>
        /// Passes icon and name, then the male pelvis, front and back thigh, followed by the female
        /// pelvis and thighs; the item type is set afterward.
        /// </summary>
        public GemLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName,
                _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
