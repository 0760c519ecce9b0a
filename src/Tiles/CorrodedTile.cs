using SignsOfLife.Maps;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// Acid eating a tile. Corrosion builds by the intensity each second; once it passes the tile's
    /// density the tile breaks. Without a break before its time is up, the acid wears off.
    /// </summary>
    class CorrodedTile : TimedTile
    {
        private float _density;
        private float _corrosion;

        public float _intensity;

        public CorrodedTile(Map map, int tileX, int tileY, int lifeTimeMS, float density, float intensity)
            : base(map, tileX, tileY, lifeTimeMS, "ParticleEffects/tile_corrosion", 300, Tile.TILE_HEIGHT_HALF)
        {
            _density = density;
            _intensity = intensity;
        }

        protected override void UpdateEffect(float elapsedMS)
        {
            _corrosion += _intensity * elapsedMS / 1000f;
            if (_corrosion > _density)
            {
                _map.BreakAndDropTileAt(_tileX, _tileY);
                IsDead = true;
            }
        }
    }
}
