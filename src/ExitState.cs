/*
 * Captures a snapshot of the game's condition at the moment it is constructed, such as screen
 * size, back-buffer bounds, host flag, player count, active state type and current map size.
 */
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.States;
using SignsOfLife.Utils;

namespace SignsOfLife
{
	public class ExitState
	{
		public bool host;
		public int players;
		public IntPoint mapSize;
		public string curstate;
		public string screenSize;
		public string ppBounds;

		public ExitState()
		{
			screenSize = SpaceGame.SCREEN_WIDTH + "x" + SpaceGame.SCREEN_HEIGHT;
			if (SpaceGame.GetGraphicsDevice() != null)
			{
				ppBounds = SpaceGame.GetGraphicsDevice().PresentationParameters.Bounds.ToString();
			}
			else
			{
				ppBounds = "Graphics device not found.";
			}

			// Defaults stand when data is missing: players stays 1 unless the active state is a
			// GameState, and mapSize stays zero without a player map.
			State curState = SpaceGame.GetState();
			host = NetworkUtils.IsHost;
			players = 1;
			mapSize = IntPoint.Zero;
			curstate = "unknown";

			if (curState != null)
			{
				if (curState is GameState)
				{
					players = NetworkUtils.GetPlayers().Count;
				}

				curstate = curState.GetType().Name;
			}

			if (SpaceGame._playerEntity != null && SpaceGame._playerEntity._map != null)
			{
				Map map = SpaceGame._playerEntity._map;
				// Stored as columns by rows, so a 200-column, 80-row map gives (200, 80).
				mapSize = new IntPoint(map.GetNumCols(), map.GetNumRows());
			}
		}
	}
}
