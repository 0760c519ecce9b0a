namespace SignsOfLife.Generators.Terrain
{
    /// <summary>
    /// Ore of a generated ore map cell; NONE is an empty cell.
    /// </summary>
    public enum OreType : byte
    {
        NONE = 0,
    }
}
