/*
 * Returns the XNA framework's current mouse state through one shared call.
 */
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife.Utils
{
    static class InputUtils
    {
        public static MouseState GetMouseState()
        {
            return Mouse.GetState();
        }
    }
}
