using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// Acid eating a tile. Corrosion builds by the intensity each second; once it passes the tile's
    /// density the tile breaks. Without a break before its time is up, the acid wears off.
    /// </summary>
    class CorrodedTile
    {
        private const int HISS_INTERVAL_MS = 300;

        private Map _map;
        private float _lifeTimeMS;
        private float _density;
        private float _corrosion;
        private float _hissTimerMS;

        public int _tileX;
        public int _tileY;
        public float _intensity;

        public CorrodedTile(Map map, int tileX, int tileY, int lifeTimeMS, float density, float intensity)
        {
            _map = map;
            _tileX = tileX;
            _tileY = tileY;
            _lifeTimeMS = lifeTimeMS;
            _density = density;
            _intensity = intensity;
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

            _corrosion += _intensity * elapsedMS / 1000f;
            if (_corrosion > _density)
            {
                _map.BreakAndDropTileAt(_tileX, _tileY);
                IsDead = true;
                return;
            }

            _hissTimerMS -= elapsedMS;
            if (_hissTimerMS <= 0)
            {
                _hissTimerMS = HISS_INTERVAL_MS;
                Vector2 tileCenter = new Vector2(_tileX * Tile.WIDTH + Tile.WIDTH / 2, _tileY * Tile.TILE_HEIGHT + Tile.TILE_HEIGHT_HALF);
                ParticleHandler.TriggerManagedOnce("ParticleEffects/tile_corrosion", tileCenter, ParticleDepth.OVER_LIGHTING, 0f);
            }
        }
    }
}
