/*
 * Relays the game window's TextInput events to the static CharEntered event, passing the window as
 * sender and the framework's TextInputEventArgs unchanged. Initialize stores the window and
 * attaches the relay.
 */
using System;
using Microsoft.Xna.Framework;
using System.Security;
using Microsoft.Xna.Framework.Input;
using log4net;

namespace SignsOfLife
{
    public static class EventInput
    {
        public static event CharEnteredHandler CharEntered;

        private static bool _initialized;
        private static GameWindow gameWindow;

        private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Must run exactly once, before any text arrives; a second call throws instead of
        /// attaching a second handler that would raise every character twice.
        /// </summary>
        public static void Initialize(GameWindow window)
        {
            if (_initialized)
            {
                throw new InvalidOperationException("TextInput.Initialize can only be called once!");
            }
            
            
            gameWindow = window;
            gameWindow.TextInput += OnTextInput;
            _initialized = true;
        }

        static void OnTextInput(object sender, TextInputEventArgs args)
        {
            CallCharEntered(args);
        }

        /// <summary>
        /// Can also be called directly to inject input; before Initialize the sender passed along
        /// is null, and with no subscribers nothing happens.
        /// </summary>
        public static void CallCharEntered(TextInputEventArgs args)
        {
           
            if (CharEntered != null)
            {
                CharEntered(gameWindow, args);
            }
        }
    }
}
