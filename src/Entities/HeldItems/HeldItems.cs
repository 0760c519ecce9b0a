/*
 * Names held-item blast kinds, tinker stats and weapon actions. Each enum numbers its members from
 * 0 in declared order, so its first member is its default, such as PRIMARY_ATTACK.
 */
namespace SignsOfLife.Entities.HeldItems
{
    internal enum BlastType
    {
        IMPACT_ROD_DETONATION
    }

    internal enum TinkerType
    {
        ACCURACY,
        DAMAGE,
        RATE_OF_FIRE, // aka "shots per second"
        ATTACK_SPEED
    }

    internal enum WeaponAction
    {
        PRIMARY_ATTACK,
        SECONDARY_ATTACK,
        CRITICAL_ATTACK,
        CRITICAL_GEOGUY_ATTACK,
        RELOAD,
        RELOAD_SHELL,
        PUMP,
        HOLD,
        MELEE,
        LOADED,
        UNLOADED,
        THROW,
        SHOOT,
        IGNITE,
        JAB,
        LAUNCH_HOLD,
        LAUNCH_RELEASE,
        SWING,
        HOLD_MACE,
        GHOST_BLADE_SPECIAL,
        COAT,
        CLEAR_COATING
    }
}
