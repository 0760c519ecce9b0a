/*
 * Draws a scrolling star backdrop for the ship. Update adds a time-based drift and sets _offset
 * from it plus a small share of the target entity's world position. DrawBackground reads that
 * offset as the source position of a screen-sized tile of the star texture. Update has to run
 * before Draw for the offset to be current.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Maps;

namespace SignsOfLife.Background.ParallaxMaps
{
    /// <summary>
    /// Space seen from aboard the Hephaestus: a star field that drifts slowly past the ship and
    /// shifts a little with the view.
    /// </summary>
    class PM_Hephaestus : ParallaxMap
    {
        private const float DRIFT_PIXELS_PER_SECOND = 4f;
        private const float VIEW_PARALLAX = 0.02f;

        private Texture2D _starTexture;
        private float _drift;

        public PM_Hephaestus(Map map) : base(map)
        {
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            _starTexture = ContentHandler.GetTexture("Sprites/Background/stars_new_cropped");
        }

        public override void Update(GameTime gameTime, Entity targetEntity)
        {
            base.Update(gameTime, targetEntity);
            _drift += DRIFT_PIXELS_PER_SECOND * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Example: after 60 s the drift is 240, and a target at X = 1000 adds 20, so _offset.X
            // is -260 and the stars are sampled from x = 260.
            _offset = new Vector2(-_drift - targetEntity.CurGlobalCenter.X * VIEW_PARALLAX, -targetEntity.CurGlobalCenter.Y * VIEW_PARALLAX);
        }

        public override void Draw(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg, RenderTarget2D curRenderTarget)
        {
            GraphicsDevice graphicsDevice = SpaceGame.GetGraphicsDevice();
            graphicsDevice.SetRenderTarget(curRenderTarget);
            graphicsDevice.Clear(GetBackgroundColor());

            // LinearWrap makes source rectangles past the texture edges repeat the texture, so the
            // ever-growing drift keeps tiling.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearWrap, null, null);
            DrawBackground(spriteBatch, 1f);
            spriteBatch.End();

            DrawComet(spriteBatch);
        }

        /// <summary>
        /// Tiles the star field over the screen, scrolled by the drift and the view.
        /// </summary>
        public override void DrawBackground(SpriteBatch spriteBatch, float alpha)
        {
            // The int cast truncates, so the star field moves in whole pixels.
            Rectangle source = new Rectangle((int)-_offset.X, (int)-_offset.Y, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
            spriteBatch.Draw(_starTexture, Vector2.Zero, source, Color.White * alpha);
        }
    }
}
