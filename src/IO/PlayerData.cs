/*
 * Holds a player's name together with a numeric id. Both are set in the constructor and can be
 * changed later through the properties.
 */
namespace SignsOfLife.IO
{
    class PlayerData
    {
        public PlayerData(string playerName, int playerId)
        {
            _playerName = playerName;
            _playerId = playerId;
        }

        public string PlayerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }

        public int PlayerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }

        // Private members
        private string _playerName;
        private int _playerId;
    }
}
