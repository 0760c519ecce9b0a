namespace SignsOfLife.XML
{
    /// <summary>
    /// Damage range of a projectile from WeaponData.xml.
    /// </summary>
    class ProjectileData
    {
        public float MinDamage { get; set; }
        public float MaxDamage { get; set; }
    }
}
