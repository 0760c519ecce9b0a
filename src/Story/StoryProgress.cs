/*
 * Records named story flags in a dictionary keyed by flag name.
 */
using System;
using System.Collections.Generic;

namespace SignsOfLife.Story
{
    class StoryProgress
    {
        private Dictionary<String, Boolean> _storyFlags = new Dictionary<string, bool>();
        private List<JournalEntry> _journalEntries = new List<JournalEntry>();

        public StoryProgress()
        {

        }
        
        public void SetStoryFlag(string key)
        {
            // Flags can only be turned on; setting one again leaves it true.
            _storyFlags[key] = true;
        }

        public bool GetStoryFlag(string key)
        {
            bool value = false;
            // A key never set leaves value false, so unknown flags read as unset.
            _storyFlags.TryGetValue(key, out value);
            return value;
        }
    }
}
