/*
 * Holds one melee weapon's name, damage and animation speed, filled by the constructor and kept in
 * public writable fields.
 */
using System;

namespace SignsOfLife.IO
{
    class MeleeWeaponBalanceSettings
    {
        public string MeleeWeaponName;
        public float Damage;
        public float AnimationSpeed;

        /// <summary>
        /// Copies the arguments as given, with no checks, so null names or negative values are
        /// stored unchanged.
        /// </summary>
        public MeleeWeaponBalanceSettings(String meleeWeaponname, float damage, float animationSpeed)
        {
            MeleeWeaponName = meleeWeaponname;
            Damage = damage;
            AnimationSpeed = animationSpeed;
        }
    }
}
