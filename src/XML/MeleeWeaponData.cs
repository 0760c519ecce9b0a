using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SignsOfLife.XML
{
    /// <summary>
    /// One meleeWeapon entry of the weapon data file. Collision points are in the held sprite's
    /// pixel space.
    /// </summary>
    class MeleeWeaponData
    {
        public string Description { get; set; }
        public float Weight { get; set; }
        public float MinDamage { get; set; }
        public float MaxDamage { get; set; }
        public float AttackSpeed { get; set; }
        public List<Vector2> CollisionPoints { get; set; } = new List<Vector2>();
    }
}
