using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.XML
{
    /// <summary>
    /// A kind of leaf cluster for bushes: its sprite, the point it hangs from, its random scale
    /// and tilt ranges, and the fruits that grow in it.
    /// </summary>
    class BushLeafClusterData
    {
        public int ID { get; set; }

        public string ImageName { get; set; }

        public Texture2D SpriteSheet { get; set; }

        public Rectangle SpriteBounds { get; set; }

        public Vector2 Origin { get; set; }

        public float MinScale { get; set; }

        public float MaxScale { get; set; }

        /// <summary>
        /// Full range of the random tilt in degrees, centred on zero.
        /// </summary>
        public float RandAngle { get; set; }

        public List<InventoryItemType> FruitTypes { get; set; } = new List<InventoryItemType>();
    }
}
