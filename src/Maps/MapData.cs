namespace SignsOfLife.Maps
{
    /// <summary>
    /// Describes a world in a universe: enough to list it in the menus and to create or load it.
    /// </summary>
    class MapData
    {
        public MapGenType _mapGenType;
        public MapSize _mapSize;
        public string _universeName;
        public string _mapName;

        public MapData(MapGenType mapGenType, MapSize mapSize, string universeName, string mapName)
        {
            _mapGenType = mapGenType;
            _mapSize = mapSize;
            _universeName = universeName;
            _mapName = mapName;
        }
    }
}
