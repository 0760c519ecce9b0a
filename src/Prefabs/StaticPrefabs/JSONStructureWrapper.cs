/*
 * Holds one LoadedPrefab in a settable Structure property.
 */
using log4net;
using SignsOfLife.Entities;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class JSONStructureWrapper
    {
        public LoadedPrefab Structure
        {
            get;
            set;
        }
    }
}
