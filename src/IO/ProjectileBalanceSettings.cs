/*
 * Plain record of one projectile's tuning values: damage range, flat and percentage armour
 * piercing, and explosion power and range. The constructor stores each argument as given, without
 * checking ranges or the order of minimum and maximum.
 */
namespace SignsOfLife.IO
{
    class ProjectileBalanceSettings
    {
        public string ProjectileName;
        public float MinDamage;
        public float MaxDamage;
        public float ArmorPiercingFlat;
        public float ArmorPiercingPercent;
        public float ExplosionPower;
        public float ExplosionRange;

        /// <param name="projectileName">The name of the projectile</param>
        public ProjectileBalanceSettings(string projectileName, float minDamage, float maxDamage, float armorPiercingFlat, float armorPiercingPercent, float explosionPower, float explosionRange)
        {
            // All fields are public and writable, so values can still be changed after
            // construction.
            ProjectileName = projectileName;

            MinDamage = minDamage;
            MaxDamage = maxDamage;
            ArmorPiercingFlat = armorPiercingFlat;
            ArmorPiercingPercent = armorPiercingPercent;
            ExplosionPower = explosionPower;
            ExplosionRange = explosionRange;
        }
    }
}
