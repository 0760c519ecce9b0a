using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// An effect on a tile that lasts a while: it ends when its time is up or the tile is gone,
    /// and until then sends its particle effect from the tile every so often.
    /// </summary>
    abstract class TimedTile
    {
        protected Map _map;
        private float _lifeTimeMS;
        private string _particleEffect;
        private int _particleIntervalMS;
        private float _particleOffsetY;
        private float _particleTimerMS;

        public int _tileX;
        public int _tileY;

        protected TimedTile(Map map, int tileX, int tileY, int lifeTimeMS, string particleEffect, int particleIntervalMS, float particleOffsetY)
        {
            _map = map;
            _tileX = tileX;
            _tileY = tileY;
            _lifeTimeMS = lifeTimeMS;
            _particleEffect = particleEffect;
            _particleIntervalMS = particleIntervalMS;
            _particleOffsetY = particleOffsetY;
        }

        public bool IsDead { get; protected set; }

        public Vector2 GlobalCenter
        {
            get { return new Vector2(_tileX * Tile.WIDTH + Tile.WIDTH / 2, _tileY * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT_HALF); }
        }

        public void Update(GameTime gameTime)
        {
            float elapsedMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _lifeTimeMS -= elapsedMS;
            if (_lifeTimeMS <= 0 || _map.GetTileSafe(_tileX, _tileY).IsAir())
            {
                IsDead = true;
                return;
            }

            UpdateEffect(elapsedMS);
            if (IsDead)
                return;

            _particleTimerMS -= elapsedMS;
            if (_particleTimerMS <= 0)
            {
                _particleTimerMS = _particleIntervalMS;
                ParticleHandler.TriggerManagedOnce(_particleEffect, new Vector2(GlobalCenter.X, _tileY * Tile.TILE_HEIGHT + _particleOffsetY), ParticleDepth.OVER_LIGHTING, 0f);
            }
        }

        /// <summary>What the effect does to the tile each update while it lasts.</summary>
        protected virtual void UpdateEffect(float elapsedMS)
        {
        }
    }
}
