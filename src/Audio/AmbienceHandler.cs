/*
 * Each Update maps the local player's situation to an ambience state and stops the held cue when
 * that state changes. It then keeps the loop for the current state going through
 * AudioHandler.UpdatePersistentCue, storing the returned cue so it is passed back the next frame.
 * The NULL state has no cue name, so after a change to it nothing plays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Maps;

namespace SignsOfLife.Audio
{
    /// <summary>
    /// Keeps the ambient loop that fits where the local player is playing: day or night sounds on
    /// the surface, nothing underground.
    /// </summary>
    class AmbienceHandler
    {
        /// <summary>
        /// Starting at NULL means the first real state counts as a change, and there is no cue yet
        /// to stop.
        /// </summary>
        private AmbienceState _curState = AmbienceState.NULL;
        private Cue _curCue;

        public void Update(GameTime gameTime, Map map)
        {
            AmbienceState state = GetState(map);
            // On a change the old loop is stopped before the state switches, so it does not keep
            // playing beside the new one.
            if (state != _curState)
            {
                if (_curCue != null)
                {
                    AudioHandler.StopCue(_curCue);
                    _curCue = null;
                }
                _curState = state;
            }

            string cueName = GetCueName(_curState);
            if (cueName != null)
            {
                // This runs every frame, not only on a change, and _curCue takes whatever comes
                // back.
                _curCue = AudioHandler.UpdatePersistentCue(_curCue, cueName, 0.0f, false);
            }
        }

        private static AmbienceState GetState(Map map)
        {
            // With no map, no player entity or no running game there is no ambience.
            if (map == null || SpaceGame._playerEntity == null || !SpaceGame.GameRunning)
            {
                return AmbienceState.NULL;
            }
            // Same underground test as the music: more than 15 tiles below ground level.
            if (SpaceGame._playerEntity.Y / 32.0f > map._groundLevelTileY + 15)
            {
                // E.g. player Y 1000 gives 31.25 tiles; with ground level 15 the limit is 30, so
                // this is underground and silent.
                return AmbienceState.NULL;
            }
            return map.IsNight() ? AmbienceState.NIGHT_SURFACE : AmbienceState.DAY_SURFACE;
        }

        private static string GetCueName(AmbienceState state)
        {
            switch (state)
            {
                case AmbienceState.DAY_SURFACE:
                    return "ambience_day_surface";
                case AmbienceState.NIGHT_SURFACE:
                    return "ambience_night_surface";
                case AmbienceState.XENOID_CARRIER:
                    return "ambience_xenoid_carrier";
            }
            // NULL and any unlisted state fall through to null, which Update treats as silence.
            return null;
        }
    }
}
