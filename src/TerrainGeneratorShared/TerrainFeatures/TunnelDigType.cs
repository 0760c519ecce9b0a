/*
 * Enumerates ways to dig a tunnel; NULL is zero, the default.
 */
namespace TerrainGeneratorShared.TerrainFeatures
{
    public enum TunnelDigType
    {
        NULL = 0,
        STRAIGHT_LINE,
        TUNNEL,
        DUGLETTE_TUNNEL,
        PATHFIND_TUNNEL,
    }
}
