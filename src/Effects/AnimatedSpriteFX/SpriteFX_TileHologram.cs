/*
 * Update adds up elapsed seconds, and every animation is derived from that one value. Flicker
 * scales all alphas, and the scan-line offset wraps within the line spacing. Draw paints a faint
 * tile-sized square around center, then the scrolling lines; DrawOutline draws four border bars.
 * Both draw into a batch the caller has opened, and the glow subclass reuses the same clock.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Effects.AnimatedSpriteFX
{
    /// <summary>
    /// Tile-sized hologram: a faint fill with scan lines that scroll down, and a flickering
    /// outline.
    /// </summary>
    class SpriteFX_TileHologram
    {
        protected const int TILE_SIZE = 32;
        private const int SCAN_LINE_SPACING = 4;
        private const float SCROLL_PIXELS_PER_SECOND = 8f;

        protected float _elapsedSeconds;

        public virtual void Update(GameTime gameTime)
        {
            _elapsedSeconds += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        protected float Flicker
        {
            // Ranges from 0.7 to 1.0 at about 3.2 flickers per second (20 / 2π).
            get { return 0.85f + 0.15f * (float)Math.Sin(_elapsedSeconds * 20.0); }
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 center, float scale, Color color)
        {
            float size = TILE_SIZE * scale;
            Vector2 topLeft = center - new Vector2(size / 2f);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)size, (int)size), color * (0.2f * Flicker));

            // At 8 px/s over a spacing of 4 the pattern repeats every half second; after 1.3 s,
            // 10.4 % 4 = 2.4, so the first line is 2.4 tile pixels down.
            float scroll = (_elapsedSeconds * SCROLL_PIXELS_PER_SECOND) % SCAN_LINE_SPACING;
            // y counts unscaled tile pixels, giving 8 lines per tile whatever the scroll.
            for (float y = scroll; y < TILE_SIZE; y += SCAN_LINE_SPACING)
            {
                // y times scale maps into the drawn square; the line is at least 1 pixel high, so
                // it stays visible below scale 1.
                spriteBatch.Draw(Graphics._whiteSquare, new Rectangle((int)topLeft.X, (int)(topLeft.Y + y * scale), (int)size, Math.Max(1, (int)scale)), color * (0.35f * Flicker));
            }
        }

        public void DrawOutline(SpriteBatch spriteBatch, Vector2 center, float scale, Color color)
        {
            int size = (int)(TILE_SIZE * scale);
            // Same minimum of one pixel as the scan lines.
            int thickness = Math.Max(1, (int)scale);
            int x = (int)(center.X - size / 2f), y = (int)(center.Y - size / 2f);
            Color c = color * (0.8f * Flicker);
            // Top, bottom, left, right; each corner is covered twice.
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x, y, size, thickness), c);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x, y + size - thickness, size, thickness), c);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x, y, thickness, size), c);
            spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(x + size - thickness, y, thickness, size), c);
        }
    }
}
