/*
 * Steel leg armor that passes the base an item texture, the display name, and male and female
 * pelvis and thigh textures. In each pair, one thigh name serves both legs.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SteelLegs : LegArmor
    {
        public SteelLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Steel Legs";
        private static InventoryItemType _itemType = InventoryItemType.STEEL_LEGS;
        private static string _textureName = "steel_legs";
        private static string _pelvisTextureName = "steel_pelvis";
        private static string _frontUpperlegTextureName = "steel_thigh";
        private static string _backUpperlegTextureName = "steel_thigh";
        private static string _femalePelvisTextureName = "steel_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "steel_thigh_female";
        private static string _femaleBackUpperlegTextureName = "steel_thigh_female";
    }
}
