using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// A tile giving off radiation for a while; players standing on it are hurt by their own
    /// floor check. It glows until its time is up or the tile is gone.
    /// </summary>
    class IrradiatedTile
    {
        private const int GLOW_INTERVAL_MS = 400;

        private Map _map;
        private float _lifeTimeMS;
        private float _glowTimerMS;

        public int _tileX;
        public int _tileY;

        public IrradiatedTile(Map map, int tileX, int tileY, int lifeTimeMS)
        {
            _map = map;
            _tileX = tileX;
            _tileY = tileY;
            _lifeTimeMS = lifeTimeMS;
        }

        public bool IsDead { get; private set; }

        public void Update(GameTime gameTime)
        {
            float elapsedMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _lifeTimeMS -= elapsedMS;
            if (_lifeTimeMS <= 0 || _map.GetTileSafe(_tileX, _tileY).IsAir())
            {
                IsDead = true;
                return;
            }

            _glowTimerMS -= elapsedMS;
            if (_glowTimerMS <= 0)
            {
                _glowTimerMS = GLOW_INTERVAL_MS;
                Vector2 tileTop = new Vector2(_tileX * Tile.WIDTH + Tile.WIDTH / 2, _tileY * Tile.TILE_HEIGHT);
                ParticleHandler.TriggerManagedOnce("ParticleEffects/tile_radiation", tileTop, ParticleDepth.OVER_LIGHTING, 0f);
            }
        }
    }
}
