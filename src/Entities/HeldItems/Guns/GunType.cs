/*
 * Lists gun kinds; FLARE_GUN is 0, so zero-initialized fields read FLARE_GUN.
 */
namespace SignsOfLife.Entities.HeldItems.Guns
{
    internal enum GunType
    {
        FLARE_GUN,
        PULSE_RIFLE,
        WRIST_LASER,
    }
}
