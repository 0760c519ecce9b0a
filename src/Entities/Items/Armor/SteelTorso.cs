/*
 * Steel torso armor that resolves its item texture name to a rectangle through
 * ContentHandler.GetItemTextureBounds. It then uses TorsoArmor's eight-argument constructor to
 * store separate male and female neck, ribcage and stomach textures.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SteelTorso : TorsoArmor
    {
        public SteelTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName, _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _armorPieceName = "Steel Torso";
        private static InventoryItemType _itemType = InventoryItemType.STEEL_TORSO;
        private static string _itemTextureName = "steel_torso";
        private static string _neckTextureName = "steel_neck";
        private static string _ribcageTextureName = "steel_ribcage";
        private static string _stomachTextureName = "steel_stomach";
        private static string _femaleNeckTextureName = "steel_neck_female";
        private static string _femaleRibcageTextureName = "steel_ribcage_female";
        private static string _femaleStomachTextureName = "steel_stomach_female";
    }
}
