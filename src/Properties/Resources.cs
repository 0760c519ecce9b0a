namespace SignsOfLife.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// Identifies the game's single-instance mutex.
        /// </summary>
        internal const string AppGuid = "8f3b6c2e-5d41-4a7e-9c1f-2b7d0e6a9f53";
    }
}
