/*
 * Static pipeline that chains every active post-process effect over the game's composite image.
 * TriggerEffect queues an effect. Update sorts the list by layer, advances each effect and drops
 * any that have expired. Draw copies the composite into one render target of a ping-pong pair, has
 * each effect read from Ping and write to Pong, swaps the two, and finally draws Ping to the
 * screen. ChangeResolution rebuilds the pair and passes the new size to each effect. The graphics
 * device must exist when this class is first touched.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.GFX
{
    public static class PostProcessHandler
    {
        private static readonly List<PostProcessEffect> _effects;
        private static RenderSurface _ppRenderSurface;

        static PostProcessHandler()
        {
            _effects = new List<PostProcessEffect>();
            // The render surface starts at the startup screen size; ChangeResolution replaces it
            // when the size changes.
            _ppRenderSurface = new RenderSurface(SpaceGame.GetGraphicsDevice(), SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT, 4, false);
        }

        public static void TriggerEffect(PostProcessEffect postProcessEffect)
        {
            _effects.Add(postProcessEffect);
        }

        public static void Update(GameTime gameTime)
        {
            // Draw walks the list in order, so sorting here puts newly triggered effects into
            // their layer position before the next frame.
            _effects.Sort();

            // The loop walks backwards, so removing the current entry leaves all lower indexes
            // untouched and skips no effect.
            for (int i = _effects.Count - 1; i >= 0; i--)
            {
                var effect = _effects[i];

                effect.Update(gameTime);

                if (effect.Expired)
                {
                    _effects.Remove(effect);
                }
            }
        }

        public static void Draw(SpriteBatch spriteBatch, RenderTarget2D comp)
        {
            // If either render target is missing or disposed, the composite goes straight to the
            // screen and no effect is applied this frame.
            if (_ppRenderSurface == null || _ppRenderSurface.Ping == null || _ppRenderSurface.Ping.IsDisposed || _ppRenderSurface.Pong == null || _ppRenderSurface.Pong.IsDisposed)
            {
                SpaceGame.GetGraphicsDevice().SetRenderTarget(null);
                spriteBatch.Begin(SpriteSortMode.Deferred);
                spriteBatch.Draw(comp, Vector2.Zero, Color.White);
                spriteBatch.End();
                return;
            }

            // The composite is first copied into Ping, so every effect reads from a target this
            // class owns rather than from comp.
            SpaceGame.GetGraphicsDevice().SetRenderTarget(_ppRenderSurface.Ping);
            spriteBatch.Begin(SpriteSortMode.Deferred);
            spriteBatch.Draw(comp, Vector2.Zero, Color.White);
            spriteBatch.End();

            foreach (var effect in _effects)
            {
                // Each pass writes to Pong from Ping, and the swap moves its output into Ping for
                // the next pass. With two effects A and B: comp to Ping, A from Ping to Pong,
                // swap, B from Ping to Pong, swap, and the result ends in Ping. With no effects,
                // Ping just holds the copy of comp.
                SpaceGame.GetGraphicsDevice().SetRenderTarget(_ppRenderSurface.Pong);
                effect.Draw(spriteBatch, _ppRenderSurface.Ping);
                _ppRenderSurface.SwapTargets();
            }

            SpaceGame.GetGraphicsDevice().SetRenderTarget(null);
            spriteBatch.Begin(SpriteSortMode.Deferred);
            spriteBatch.Draw(_ppRenderSurface.Ping, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        public static void ChangeResolution(int width, int height)
        {
            // Each effect receives the new size so its size-dependent shader values match the new
            // surface.
            _ppRenderSurface = new RenderSurface(SpaceGame.GetGraphicsDevice(), width, height, 4, false);

            foreach (var effect in _effects)
            {
                effect.ChangeResolution(width, height);
            }
        }
    }
}
