/*
 * Enumerates tunnel target kinds; NULL is zero, and the rest follow as 1 through 7.
 */
namespace TerrainGeneratorShared.TerrainFeatures
{
    public enum TunnelTargetType
    {
        NULL = 0,
        ANGLE_DEGREE,
        TILE_LOCATION,
        PREFAB_LOCATION,
        AVAILABLE,
        SURFACE_LOCATION,
        AVAILABLE_SUB_PREFAB,
        WORLD_LOCATION,
    }
}
