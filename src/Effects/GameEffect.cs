using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Effects
{
    /// <summary>
    /// A timed effect placed in the world (the map keeps the list): it waits out its Delay,
    /// starts, runs for its lifetime and then is dead and removed.
    /// </summary>
    abstract class GameEffect
    {
        public Vector2 Position;
        public EffectDirection Direction;
        public int Delay;
        public bool IsDead;

        protected int _lifeTimeMS;
        protected int _timeAliveMS;
        private bool _started;

        public GameEffect(int width, int height, int lifeTimeMS)
        {
            Width = width;
            Height = height;
            _lifeTimeMS = lifeTimeMS;
        }

        public int Width { get; protected set; }

        public int Height { get; protected set; }

        /// <summary>Progress through the lifetime, 0 to 1.</summary>
        protected float Progress
        {
            get { return _lifeTimeMS > 0 ? MathHelper.Clamp(_timeAliveMS / (float)_lifeTimeMS, 0f, 1f) : 1f; }
        }

        public void Update(GameTime gameTime, Map map)
        {
            int elapsedMS = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (Delay > 0)
            {
                Delay -= elapsedMS;
                return;
            }
            if (!_started)
            {
                _started = true;
                Started(map);
            }
            _timeAliveMS += elapsedMS;
            UpdateEffect(gameTime, map);
            if (_timeAliveMS >= _lifeTimeMS)
            {
                IsDead = true;
            }
        }

        /// <summary>Runs once, when the delay is over.</summary>
        protected virtual void Started(Map map)
        {
        }

        protected abstract void UpdateEffect(GameTime gameTime, Map map);

        /// <summary>Draws the effect once it has started, into the caller's open batch.</summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!_started || IsDead)
                return;
            DrawEffect(spriteBatch);
        }

        protected abstract void DrawEffect(SpriteBatch spriteBatch);

        /// <summary>The rotation that points the effect's "up" along its Direction.</summary>
        protected float GetDirectionRotation()
        {
            switch (Direction)
            {
                case EffectDirection.DIRECTION_FACING_DOWN:
                    return MathHelper.Pi;
                case EffectDirection.DIRECTION_FACING_LEFT:
                    return -MathHelper.PiOver2;
                case EffectDirection.DIRECTION_FACING_RIGHT:
                    return MathHelper.PiOver2;
                default:
                    return 0f;
            }
        }
    }
}
