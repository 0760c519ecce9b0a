using System.Collections.Generic;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items.Armor.SetBonuses
{
    /// <summary>
    /// One armour set of the armour data: its pieces and the bonuses for wearing several.
    /// </summary>
    class ArmorSetData
    {
        public ArmorSetData(string setString)
        {
            SetString = setString;
        }

        public string SetString { get; set; }
        public List<ArmorSetBonus> ArmorSetBonuses { get; } = new List<ArmorSetBonus>();
        public List<ArmorPieceData> ArmorSetPieces { get; } = new List<ArmorPieceData>();
    }
}
