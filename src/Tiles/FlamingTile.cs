using SignsOfLife.Maps;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// A tile on fire for a while: it flames and lights its surroundings, and goes out when its
    /// time is up or the tile is gone.
    /// </summary>
    class FlamingTile : TimedTile
    {
        private const float LIGHT_RANGE_TILES = 3f;

        public FlamingTile(Map map, int tileX, int tileY, int lifeTimeMS)
            : base(map, tileX, tileY, lifeTimeMS, "ParticleEffects/thermothrower_projectileHeat_fire", 150, 0f)
        {
        }

        protected override void UpdateEffect(float elapsedMS)
        {
            _map.LightRadiusSimple(GlobalCenter, LIGHT_RANGE_TILES);
        }
    }
}
