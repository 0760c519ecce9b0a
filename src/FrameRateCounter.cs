/*
 * Measures frames per second for the debug overlay: Draw counts frames while the overlay is open,
 * and Update publishes and resets that count about once per second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife
{
    public static class FrameRateCounter
    {
        private static int frameRate = 0;

		private static int frameCounter = 0;

		private static long totalFrames = 0;

		private static TimeSpan elapsedTime = TimeSpan.Zero;

        public static void Update(GameTime gameTime)
        {
            // Subtracting one second rather than zeroing keeps the overshoot, so readings do not
            // drift; with 16 ms steps, 1.008 s leaves 8 ms toward the next second.
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
			if (GameInput.DebugOpen)
			{
				// Frames are counted only while debug is open, so the first reading after opening
				// it may be low.
				frameCounter++;
				totalFrames++;

				string fps = string.Format("fps: {0}", frameRate);

				// Drawing black one pixel down-right, then green, gives the text a drop shadow.
				Graphics.DrawString(spriteBatch, fps, new Vector2(SpaceGame.SCREEN_WIDTH - 45, 33), DrawStringParams.Create(Color.Black, ContentHandler.SpriteFontSmall));
				Graphics.DrawString(spriteBatch, fps, new Vector2(SpaceGame.SCREEN_WIDTH - 46, 32), DrawStringParams.Create(Color.LimeGreen, ContentHandler.SpriteFontSmall));
			}
		}
    }
}
