/*
 * Silver torso armor that resolves its item texture name to a rectangle through
 * ContentHandler.GetItemTextureBounds. It then uses TorsoArmor's eight-argument constructor, so
 * male and female neck, ribcage and stomach textures are stored separately.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SilverTorso : TorsoArmor
    {
        public SilverTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName, _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _armorPieceName = "Silver Torso";
        private static InventoryItemType _itemType = InventoryItemType.SILVER_TORSO;
        private static string _itemTextureName = "silver_torso";
        private static string _neckTextureName = "silver_neck";
        private static string _ribcageTextureName = "silver_ribcage";
        private static string _stomachTextureName = "silver_stomach";
        private static string _femaleNeckTextureName = "silver_neck_female";
        private static string _femaleRibcageTextureName = "silver_ribcage_female";
        private static string _femaleStomachTextureName = "silver_stomach_female";
    }
}
