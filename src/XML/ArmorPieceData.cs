using System.Collections.Generic;
using SignsOfLife.Entities.Items.Armor.SetBonuses;

namespace SignsOfLife.XML
{
    /// <summary>
    /// One armorPiece entry of the armour data. Damage reductions are whole percent / flat
    /// points; Bonuses are the piece's own effects.
    /// </summary>
    class ArmorPieceData
    {
        public string Name { get; set; }
        public string SetString { get; set; }
        public float DamageReductionPercent { get; set; }
        public float DamageReductionFlat { get; set; }
        public string Description { get; set; }
        public float Encumbrance { get; set; }
        public List<ArmorSetBonus> Bonuses { get; set; } = new List<ArmorSetBonus>();
    }
}
