/*
 * Declares an empty journal entry type with no fields or behavior yet.
 */
namespace SignsOfLife.Story
{
    class JournalEntry
    {
        public JournalEntry()
        {

        }
    }
}
