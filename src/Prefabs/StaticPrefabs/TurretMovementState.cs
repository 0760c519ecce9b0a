/*
 * Names turret movement states; NULL is zero, the default for an unset field.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Network;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    enum TurretMovementState : int
    { 
        NULL = 0,
        LOCKED_ON_TARGET,
        MOVE_UP,
        MOVE_DOWN
    }
}
