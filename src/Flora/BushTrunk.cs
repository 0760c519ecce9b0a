/*
 * Holds one bush trunk's sprite data, placement and mirroring, and draws that sprite region
 * unrotated and unscaled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.XML;

namespace SignsOfLife.Flora
{
    /// <summary>
    /// The trunk sprite of a bush, drawn with its top-left at Position.
    /// </summary>
    class BushTrunk
    {
        public BushTrunk(BushTrunkData bushTrunkData, Vector2 position, bool flipped)
        {
            Data = bushTrunkData;
            Position = position;
            Flipped = flipped;
        }

        public int ID { get; set; }

        public BushTrunkData Data { get; private set; }

        public Vector2 Position { get; set; }

        public bool Flipped { get; set; }

        public void Draw(SpriteBatch spriteBatch)
        {
            // With a zero origin, flipping mirrors the image inside its own bounds, so Position
            // stays the top-left corner either way.
            spriteBatch.Draw(Data.SpriteSheet, Position, Data.SpriteBounds, Color.White, 0f, Vector2.Zero, 1f, Flipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
        }
    }
}
