namespace SignsOfLife.Background
{
    internal enum BiomeType  
    {
        /// <summary>
        /// The zero value means no biome, so a field that was never set is never read as WOODLAND.
        /// </summary>
        NULL = 0, // Needed for null checks
            
        WOODLAND,
        DESERT,
        LUSH,
        ASTEROID
    }
}
