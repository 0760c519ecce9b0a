/*
 * Holds one arrow type's balance values as plain public fields that the constructor sets once: a
 * damage range, a velocity modifier, a break chance, flat and percentage armor piercing, explosion
 * power and range, and display text.
 */
namespace SignsOfLife.IO
{
    internal class ArrowBalanceSettings
    {
        public string ArrowName;
        public float MinDamage;
        public float MaxDamage;
        public float VelocityModifier;
        public float BreakChance;
        public float ArmorPiercingFlat;
        public float ArmorPiercingPercent;
        public float ExplosionPower;
        public float ExplosionRange;
        public string Description;

        /// <summary>
        /// Each argument is copied into its field without any checks, so a MinDamage above
        /// MaxDamage or a chance outside any range is kept as given.
        /// </summary>
        public ArrowBalanceSettings(string arrowName, float minDamage, float maxDamage, float velocityModifier,
            float breakChance, float armorPiercingFlat, float armorPiercingPercent, float explosionPower,
            float explosionRange, string description)
        {
            ArrowName = arrowName;
            MinDamage = minDamage;
            MaxDamage = maxDamage;
            VelocityModifier = velocityModifier;
            BreakChance = breakChance;
            ArmorPiercingFlat = armorPiercingFlat;
            ArmorPiercingPercent = armorPiercingPercent;
            ExplosionPower = explosionPower;
            ExplosionRange = explosionRange;
            Description = description;
        }
    }
}
