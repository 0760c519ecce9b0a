namespace SignsOfLife.Spriter
{
    /// <summary>
    /// One character-map choice of a JSON definition: one of the options is applied at random;
    /// an empty option applies none.
    /// </summary>
    public class CharMapSet
    {
        public string[] CharMapOptions { get; set; }
    }
}
