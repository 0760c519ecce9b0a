using SignsOfLife.Entities.StatusEffects;

namespace SignsOfLife.Entities.Items.Armor.SetBonuses
{
    /// <summary>
    /// A status effect granted while at least NumPieces pieces of a set (1 for a single piece's
    /// own bonus) are worn.
    /// </summary>
    class ArmorSetBonus
    {
        public ArmorSetBonus(int numPieces, StatusEffectType effectType, float intensity, string description = null)
        {
            NumPieces = numPieces;
            EffectType = effectType;
            Intensity = intensity;
            Description = description;
        }

        public int NumPieces { get; set; }
        public StatusEffectType EffectType { get; set; }
        public float Intensity { get; set; }
        public string Description { get; set; }
    }
}
