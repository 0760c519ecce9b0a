using System;
using SignsOfLife.Entities;

namespace SignsOfLife.UI.Menus
{
    /// <summary>
    /// Carries the player a menu created or loaded.
    /// </summary>
    internal class PlayerLoadedEventArgs : EventArgs
    {
        public PlayerEntity Player;

        public PlayerLoadedEventArgs(PlayerEntity player)
        {
            Player = player;
        }
    }
}
