/*
 * Tin leg armor that passes the base an item texture, the display name, and male and female pelvis
 * and thigh textures. In each pair, one thigh name serves both legs.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class TinLegs : LegArmor
    {
        public TinLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Tin Legs";
        private static InventoryItemType _itemType = InventoryItemType.TIN_LEGS;
        private static string _textureName = "tin_legs";
        private static string _pelvisTextureName = "tin_pelvis";
        private static string _frontUpperlegTextureName = "tin_thigh";
        private static string _backUpperlegTextureName = "tin_thigh";
        private static string _femalePelvisTextureName = "tin_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "tin_thigh_female";
        private static string _femaleBackUpperlegTextureName = "tin_thigh_female";
    }
}
