/*
 * Wraps a cue with a millisecond countdown: construction sets it to 150 and Update subtracts each
 * frame's elapsed milliseconds. AudioHandler refreshes it on reuse and disposes the cue once it
 * reaches zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace SignsOfLife.Audio
{
    class PersistentCue
    {
        #region Audio Editor Stuffs
        public Cue _cue;
        public int _timeRemaining = 0;
        public int _maxTimeRemaining = 150;
        #endregion

        public PersistentCue(Cue cue)
        {
            _cue = cue;
            _timeRemaining = _maxTimeRemaining;
        }

        #region Audio Editor Stuffs
        public void Update(GameTime gameTime)
        {
            _timeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
        }
        #endregion
    }
}
