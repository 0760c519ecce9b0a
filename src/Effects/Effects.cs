/*
 * Names effect facing directions, defaulting to DIRECTION_FACING_UP, and effect kinds, defaulting
 * to NULL.
 */
namespace SignsOfLife.Effects
{
    internal enum EffectDirection
    {
        DIRECTION_FACING_UP,
        DIRECTION_FACING_DOWN,
        DIRECTION_FACING_LEFT,
        DIRECTION_FACING_RIGHT
    }

    internal enum EffectType
    {
        NULL = 0, // Needed for null checks

        POTION_EFFECT_SPIKE
    }
}
