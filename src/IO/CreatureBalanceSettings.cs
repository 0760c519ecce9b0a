/*
 * Holds one creature type's balance values as public fields: health, two melee damage values,
 * explosion power and range, and flat and percentage damage reduction.
 */
using Microsoft.Xna.Framework;
namespace SignsOfLife.IO
{
    class CreatureBalanceSettings
    {
        public string CreatureName;
        public float Health;
        public float MeleeDamage;
        public float MeleeDamage2;
        public float ExplosionPower;
        public float ExplosionRange;
        public float DamageReduction;
        public float DamageReductionPercent;
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned directly.
        /// </summary>
        public string Description;
        /// <summary>
        /// The constructor does not set this either, so it reads UNKNOWN until assigned.
        /// </summary>
        public string CodexCategory = "UNKNOWN";

        public CreatureBalanceSettings(string creatureName, float health, float meleeDamage, float meleeDamage2, float explosionPower, float explosionRange, float damageReduction, float damageReductionPercent)
        {
            CreatureName = creatureName;
            Health = health;
            MeleeDamage = meleeDamage;
            MeleeDamage2 = meleeDamage2;
            ExplosionPower = explosionPower;
            ExplosionRange = explosionRange;
            DamageReduction = damageReduction;
            DamageReductionPercent = damageReductionPercent;
        }
    }
}
