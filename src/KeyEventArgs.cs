/*
 * Event data carrying a single keyboard key, fixed at construction and exposed read-only.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace SignsOfLife
{
    public class KeyEventArgs : EventArgs
    {

        private readonly Keys _keyCode;

        public KeyEventArgs(Keys keyCode)
        {
            this._keyCode = keyCode;
        }

        public Keys KeyCode
        {
            get { return this._keyCode; }
        }
    }
}
