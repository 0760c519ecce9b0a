/*
 * Plain data holder pairing a sprite name with a minimum and maximum speed and a quantity.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class BreakGibData
    {
        public string SpriteName { get; set; }
        public float MinSpeed { get; set; }
        public float MaxSpeed { get; set; }
        public int Quantity { get; set; }
    }
}
