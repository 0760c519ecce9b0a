namespace SignsOfLife.Dialogue {
    /// <summary>
    /// Special actions a dialogue option can trigger. 
    /// </summary>
    public enum SpecialAction {
        /// <summary>
        /// The zero value means the option triggers no special action; ANALYZE is 1.
        /// </summary>
        NULL = 0, // Needed for null checks
        ANALYZE,
    }
}
