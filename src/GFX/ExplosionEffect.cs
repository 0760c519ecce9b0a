/*
 * Full-screen explosion pass that also lights the map around the blast. Update grows a dynamic
 * light radius at the blast position and marks the effect expired once its lifetime has run out.
 * Draw passes the elapsed time and the blast centre to the shader, then redraws the incoming
 * composite through it. Because it is built on TopLayer, the handler's sort runs it after every
 * effect on a lower layer.
 */
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.GFX
{
    class ExplosionEffect : PostProcessEffect
    {
        private readonly Vector2 _globalPos;
        private float _lifeTime;
        private double _timeAlive;
        private Map _map;

        public ExplosionEffect(Map map, Vector2 globalPos, float lifeTime) : base(ContentHandler.GetEffect("FX/Explosion"), TopLayer)
        {
            _map = map;
            _globalPos = globalPos;
            _lifeTime = lifeTime;

            // These three shader values are set once here and are not touched again, including
            // when the resolution changes.
            Effect.Parameters["params"].SetValue(new Vector3(23, 1.55f, 0.05f));
            // Aspect and scale start from the startup screen size; ChangeResolution recomputes
            // both. Scale is relative to a 720-pixel-tall screen, so a height of 1080 gives 1.5.
            Effect.Parameters["aspect"].SetValue((float)SpaceGame.SCREEN_WIDTH / (float)SpaceGame.SCREEN_HEIGHT);
            Effect.Parameters["scale"].SetValue(SpaceGame.SCREEN_HEIGHT / 720f);
        }

        public override void Update(GameTime gameTime)
        {
            // The radius uses the time before this frame's increment, so it runs from 0 up toward
            // 40. For example, with lifeTime 2 and timeAlive 0.5: 40 - 40 * (1.5 / 2) = 10.
            _map.NaiveLightRadiusDynamic(_globalPos, (float)(40 - 40 * ((_lifeTime - _timeAlive) / _lifeTime)));
            _timeAlive += gameTime.ElapsedGameTime.TotalSeconds;

            // Expired is set on the first frame the remaining time reaches zero or below, and the
            // handler removes the effect in that same Update pass.
            if (_lifeTime - _timeAlive <= 0)
            {
                Expired = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Texture2D gameComposite)
        {
            Effect.Parameters["time"].SetValue((float)_timeAlive);
            // Dividing by the composite size turns the blast position into 0..1 texture
            // coordinates. For example, (640, 360) on a 1280x720 composite becomes (0.5, 0.5). The
            // position is divided as is, so it is treated as a pixel position within the
            // composite.
            Effect.Parameters["center"].SetValue(_globalPos / new Vector2(gameComposite.Width, gameComposite.Height));

            // The effect is passed as the SpriteBatch shader, and opaque blending makes its output
            // fully replace whatever is in the bound target.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null, Effect);
            spriteBatch.Draw(gameComposite, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        public override void ChangeResolution(float width, float height)
        {
            Effect.Parameters["aspect"].SetValue(width / height);
            Effect.Parameters["scale"].SetValue(height / 720f);
        }
    }
}
