using System.Collections.Generic;
using SignsOfLife.Maps;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Creature spawning rules of one world type, read from an SPWN_ JSON file.
    /// </summary>
    class SpawnDetails
    {
        public string Name { get; set; }
        public List<SpawnGroup> SpawnGroups { get; set; }

        public SpawnDetails()
        {
            SpawnGroups = new List<SpawnGroup>();
        }
    }
}
