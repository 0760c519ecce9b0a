/*
 * Replaces the base Draw with three centred squares, 12, 8 and 4 tile pixels wider than a tile,
 * all faint and pulsing together.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Effects.AnimatedSpriteFX
{
    /// <summary>
    /// Soft pulsing halo around a tile hologram, for the glow pass.
    /// </summary>
    class SpriteFX_TileHologramGlow : SpriteFX_TileHologram
    {
        private const int GLOW_SPREAD = 6;

        public override void Draw(SpriteBatch spriteBatch, Vector2 center, float scale, Color color)
        {
            // Pulse runs 0 to 1 at about 0.64 cycles a second; since the squares overlap, the
            // middle gets all three layers and is brightest.
            float pulse = 0.5f + 0.5f * (float)Math.Sin(_elapsedSeconds * 4.0);
            for (int i = GLOW_SPREAD; i > 0; i -= 2)
            {
                int size = (int)((TILE_SIZE + i * 2) * scale);
                spriteBatch.Draw(Graphics._whiteSquare, new Rectangle((int)(center.X - size / 2f), (int)(center.Y - size / 2f), size, size),
                    color * (0.08f * pulse));
            }
        }
    }
}
