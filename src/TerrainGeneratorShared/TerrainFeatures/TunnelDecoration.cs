/*
 * Enumerates tunnel decoration kinds; NULL is zero, the default value.
 */
namespace TerrainGeneratorShared.TerrainFeatures
{
    public enum TunnelDecoration
    {
        NULL = 0,
        CRAWLER,
        DUGLETTE,
        ANT,
        XENOID_RUINS,
    }
}
