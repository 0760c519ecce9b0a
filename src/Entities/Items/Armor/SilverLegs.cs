/*
 * Silver leg armor that passes the base an item texture, the display name, and male and female
 * pelvis and thigh textures. In each pair, one thigh name serves both legs.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SilverLegs : LegArmor
    {
        public SilverLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Silver Legs";
        private static InventoryItemType _itemType = InventoryItemType.SILVER_LEGS;
        private static string _textureName = "silver_legs";
        private static string _pelvisTextureName = "silver_pelvis";
        private static string _frontUpperlegTextureName = "silver_thigh";
        private static string _backUpperlegTextureName = "silver_thigh";
        private static string _femalePelvisTextureName = "silver_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "silver_thigh_female";
        private static string _femaleBackUpperlegTextureName = "silver_thigh_female";
    }
}
