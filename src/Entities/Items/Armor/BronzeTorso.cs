/*
 * Bronze torso armor that passes neck, ribcage and stomach names for both genders to TorsoArmor.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class BronzeTorso : TorsoArmor
    {
        private static string _armorPieceName = "Bronze Torso";
        private static InventoryItemType _itemType = InventoryItemType.BRONZE_TORSO;
        private static string _itemTextureName = "bronze_torso";
        private static string _neckTextureName = "bronze_neck";
        private static string _ribcageTextureName = "bronze_ribcage";
        private static string _stomachTextureName = "bronze_stomach";
        private static string _femaleNeckTextureName = "bronze_neck_female";
        private static string _femaleRibcageTextureName = "bronze_ribcage_female";
        private static string _femaleStomachTextureName = "bronze_stomach_female";

        /// <summary>
        /// Unlike the arm and leg pieces, the item's bounds are looked up here with
        /// ContentHandler.GetItemTextureBounds and passed as a rectangle rather than as a texture
        /// name. The inventory type is set afterwards.
        /// </summary>
        public BronzeTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName, _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
