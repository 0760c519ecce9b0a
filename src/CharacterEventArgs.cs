/*
 * Event data for one typed character, with a flag for whether Control was held; both values are
 * set once in the constructor and are read-only afterwards.
 */
using System;

namespace SignsOfLife
{
    public class CharacterEventArgs : EventArgs
    {
        private readonly char _character;

        public bool WithControl
        {
            get;
            private set;
        }

        public CharacterEventArgs(char character, bool withControl)
        {
            this.WithControl = withControl;
            this._character = character;
        }

        public char Character
        {
            get { return this._character; }
        }
    }
}
