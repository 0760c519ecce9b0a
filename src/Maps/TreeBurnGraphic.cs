/*
 * Fades a burn mark at a fixed center. Each Update lowers Alpha by 0.5 per second of game time, so
 * it goes from 1 to 0 in two seconds and then stays at 0.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Maps
{
    internal class TreeBurnGraphic
    {
        public Vector2 CenterPosition;
        public float Alpha = 1f;

        public TreeBurnGraphic(Vector2 centerPosition)
        {
            CenterPosition = centerPosition;
        }

        public void Update(GameTime gameTime)
        {
            Alpha -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 0.5f;
            if (Alpha < 0f)
                Alpha = 0f;
        }
    }
}
