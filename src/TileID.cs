namespace SignsOfLife
{
    /// <summary>
    /// Tile IDs the code names, as Content/XML/TileData.xml numbers them.
    /// </summary>
    static class TileID
    {
        public const int GRASS = 1;
        public const int AntCombReinforced = 25;
        public const int WORMGRASS = 51;
        public const int HOT_LAVA = 603;
    }
}
