using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.XML;

namespace SignsOfLife.Flora
{
    /// <summary>
    /// One leaf cluster of a bush, hung by its data's origin from a limb tip at Position, scaled,
    /// tilted and maybe mirrored.
    /// </summary>
    class BushLeafCluster
    {
        public BushLeafCluster(BushLeafClusterData bushLeafClusterData, Vector2 position, float scale, bool flipped, float rotation)
        {
            Data = bushLeafClusterData;
            Position = position;
            Scale = scale;
            Flipped = flipped;
            Rotation = rotation;
        }

        public int ID { get; set; }

        public BushLeafClusterData Data { get; private set; }

        public Vector2 Position { get; set; }

        public float Scale { get; set; }

        public bool Flipped { get; set; }

        public float Rotation { get; set; }

        /// <summary>
        /// Centre of the drawn leaves, where fruit hangs.
        /// </summary>
        public Vector2 GetFruitPosition()
        {
            Vector2 origin = Data.Origin;
            if (Flipped)
            {
                origin.X = Data.SpriteBounds.Width - origin.X;
            }
            Vector2 offset = (new Vector2(Data.SpriteBounds.Width / 2f, Data.SpriteBounds.Height / 2f) - origin) * Scale;
            return Position + Vector2.Transform(offset, Matrix.CreateRotationZ(Rotation));
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 origin = Data.Origin;
            if (Flipped)
            {
                origin.X = Data.SpriteBounds.Width - origin.X;
            }
            spriteBatch.Draw(Data.SpriteSheet, Position, Data.SpriteBounds, Color.White, Rotation, origin, Scale, Flipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
        }
    }
}
