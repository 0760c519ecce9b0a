using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// A tile on fire for a while: it flames and lights its surroundings, and goes out when its
    /// time is up or the tile is gone.
    /// </summary>
    class FlamingTile
    {
        private const int FLAME_INTERVAL_MS = 150;
        private const float LIGHT_RANGE_TILES = 3f;

        private Map _map;
        private float _lifeTimeMS;
        private float _flameTimerMS;

        public int _tileX;
        public int _tileY;

        public FlamingTile(Map map, int tileX, int tileY, int lifeTimeMS)
        {
            _map = map;
            _tileX = tileX;
            _tileY = tileY;
            _lifeTimeMS = lifeTimeMS;
        }

        public bool IsDead { get; private set; }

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

            _map.LightRadiusSimple(GlobalCenter, LIGHT_RANGE_TILES);

            _flameTimerMS -= elapsedMS;
            if (_flameTimerMS <= 0)
            {
                _flameTimerMS = FLAME_INTERVAL_MS;
                ParticleHandler.TriggerManagedOnce("ParticleEffects/thermothrower_projectileHeat_fire", new Vector2(GlobalCenter.X, _tileY * Tile.TILE_HEIGHT), ParticleDepth.OVER_LIGHTING, 0f);
            }
        }
    }
}
