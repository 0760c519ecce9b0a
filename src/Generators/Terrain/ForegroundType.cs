namespace SignsOfLife.Generators.Terrain
{
    /// <summary>
    /// Foreground of a generated map cell; NONE is an empty cell.
    /// </summary>
    public enum ForegroundType
    {
        NONE = 0,
    }
}
