/*
 * Byte-backed covering kinds; NULL is 0, which is also the default value.
 */
namespace SignsOfLife.Types
{
    public enum CoveringStyle : byte
    {
        NULL = 0,
        GRASS = 1,
        DIRT_PLANTED = 2,
        LARVAL_OVERLAY_UP = 3,
        LARVAL_OVERLAY_DOWN = 4,
        LARVAL_OVERLAY_BOTH = 5,
        LARVAL_OVERLAY = 6,
        ANT_TUNNEL_OVERLAY = 7
    }
}
