namespace SignsOfLife.Dialogue
{
    /// <summary>
    /// Ids of the dialogues in DialogueData.xml (the "id" attribute of each dialogue).
    /// </summary>
    static class DialogueTree
    {
        public const int AGIS_FIRST_RESPAWN = 1;
    }
}
