/*
 * Copper torso armor that passes neck, ribcage and stomach names for both genders to TorsoArmor.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
namespace SignsOfLife.Entities.Items.Armor
{
    class CopperTorso : TorsoArmor
    {
        private static string _armorPieceName = "Copper Torso";
        private static InventoryItemType _itemType = InventoryItemType.COPPER_TORSO;
        private static string _itemTextureName = "copper_torso";
        private static string _neckTextureName = "copper_neck";
        private static string _ribcageTextureName = "copper_ribcage";
        private static string _stomachTextureName = "copper_stomach";
        private static string _femaleNeckTextureName = "copper_neck_female";
        private static string _femaleRibcageTextureName = "copper_ribcage_female";
        private static string _femaleStomachTextureName = "copper_stomach_female";

        /// <summary>
        /// The bounds come from GetItemTextureBounds on "copper_torso" and reach TorsoArmor as a
        /// rectangle. Static fields are initialized before this constructor first runs, so the
        /// names are ready when the base-call arguments are built. The inventory type is set
        /// afterwards.
        /// </summary>
        public CopperTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName, _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
