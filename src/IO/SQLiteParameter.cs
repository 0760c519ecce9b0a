namespace SignsOfLife.IO
{
    /// <summary>
    /// One named value for a parameterised SQL command, e.g. ("@mapId", 3).
    /// </summary>
    class SQLiteParameter
    {
        public string Name;
        public object Value;

        public SQLiteParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
