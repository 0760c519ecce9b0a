/*
 * Counts milliseconds from Start and derives two alphas from that one clock. A black overlay fades
 * out over the first 3 seconds. The logo stays fully opaque until 5.5 seconds and fades out by 7
 * seconds, when Finished turns true and drawing stops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Cutscenes
{
    /// <summary>
    /// Opening of a new game: the screen fades in from black while the logo shows and fades.
    /// While it runs no creatures are spawned near the player (see Chunk).
    /// </summary>
    class CS_Intro : Cutscene
    {
        private const float FADE_IN_MS = 3000;
        private const float LOGO_HOLD_MS = 2500;
        private const float LOGO_FADE_MS = 1500;

        private Texture2D _logoTexture;
        private float _elapsedMS;

        public bool Finished
        {
            // 3000 + 2500 + 1500 = 7000 ms in all.
            get { return _elapsedMS >= FADE_IN_MS + LOGO_HOLD_MS + LOGO_FADE_MS; }
        }

        public override void Start()
        {
            // Start resets the clock, so starting again replays the whole sequence.
            base.Start();
            _elapsedMS = 0;
            _logoTexture = ContentHandler.GetTexture("Sprites/SOL_Logo");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _elapsedMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        }

        public override void DrawScreenOver(SpriteBatch spriteBatch)
        {
            base.DrawScreenOver(spriteBatch);
            if (Finished)
                return;
            float blackAlpha = MathHelper.Clamp(1f - _elapsedMS / FADE_IN_MS, 0f, 1f);
            // Before 5500 ms the fraction is negative and clamps to 1; at 6250 ms it is 1 -
            // 750/1500 = 0.5.
            float logoAlpha = MathHelper.Clamp(1f - (_elapsedMS - FADE_IN_MS - LOGO_HOLD_MS) / LOGO_FADE_MS, 0f, 1f);
            spriteBatch.Begin();
            // Black is drawn first, so the logo sits on top of it at full strength from the first
            // frame.
            if (blackAlpha > 0)
                spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(0, 0, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT), Color.Black * blackAlpha);
            // If the texture lookup gave null, the fade still runs without a logo.
            if (_logoTexture != null && logoAlpha > 0)
                spriteBatch.Draw(_logoTexture, new Vector2(SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 3), null, Color.White * logoAlpha, 0f,
                    new Vector2(_logoTexture.Width / 2, _logoTexture.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }
    }
}
