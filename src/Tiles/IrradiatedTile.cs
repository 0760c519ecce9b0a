using SignsOfLife.Maps;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// A tile giving off radiation for a while; players standing on it are hurt by their own
    /// floor check. It glows until its time is up or the tile is gone.
    /// </summary>
    class IrradiatedTile : TimedTile
    {
        public IrradiatedTile(Map map, int tileX, int tileY, int lifeTimeMS)
            : base(map, tileX, tileY, lifeTimeMS, "ParticleEffects/tile_radiation", 400, 0f)
        {
        }
    }
}
