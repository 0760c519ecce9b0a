namespace SignsOfLife.Audio
{
    internal enum AmbienceState  
    {
        /// <summary>
        /// The zero value stands for "no ambience", so a field that was never set reads as NULL
        /// rather than a real state.
        /// </summary>
        NULL = 0, // Needed for null checks

        DAY_SURFACE,
        NIGHT_SURFACE,
        XENOID_CARRIER,
    }
}
