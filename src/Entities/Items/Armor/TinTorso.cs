/*
 * Tin torso armor that resolves its item texture name to a rectangle through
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
    internal class TinTorso : TorsoArmor
    {
        public TinTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName, _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _armorPieceName = "Tin Torso";
        private static InventoryItemType _itemType = InventoryItemType.TIN_TORSO;
        private static string _itemTextureName = "tin_torso";
        private static string _neckTextureName = "tin_neck";
        private static string _ribcageTextureName = "tin_ribcage";
        private static string _stomachTextureName = "tin_stomach";
        private static string _femaleNeckTextureName = "tin_neck_female";
        private static string _femaleRibcageTextureName = "tin_ribcage_female";
        private static string _femaleStomachTextureName = "tin_stomach_female";
    }
}
