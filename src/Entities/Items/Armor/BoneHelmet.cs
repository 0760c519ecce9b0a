/*
 * Bone helmet built from separate male and female textures; after construction it sets its item
 * type and turns on _DrawSkinUnder and HidesHair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Network;
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor
{
    class BoneHelmet : HelmetArmor
    {
        private static string _itemName = "Bone Helmet";
        private static InventoryItemType _itemType = InventoryItemType.BONE_HELMET;

        private static string _textureName = "bone_helmet";
        private static string _femaleTextureName = "bone_helmet_female";

        public BoneHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            // Both flags are set after the HelmetArmor constructor has run.
            _DrawSkinUnder = true;
            HidesHair = true;
        }
    }
}
