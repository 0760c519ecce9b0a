namespace SignsOfLife.IO
{
    /// <summary>
    /// Declares no members, so it carries no data or behavior.
    /// </summary>
    class SQLiteParameter
    {

    }
}
