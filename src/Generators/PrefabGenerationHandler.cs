/*
 * Applies side effects for the tags on a placed prefab. HandleTags walks the tag list, which may
 * be null, and passes each tag to HandleTag. HandleTag reacts only to the exact, case-sensitive
 * "XENOLITH_ALTAR" by handing the map and placement data to XenoidBiome.HandleTags. A duplicated
 * tag triggers the handler once per occurrence.
 */
using System;
using System.Linq;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Maps;
using TerrainGeneratorShared.Prefabs;

namespace SignsOfLife.Generators
{
    class PrefabGenerationHandler
    {
        public static void HandleTags(Map map, PrefabPlacementData prefabData)
        {
            if (prefabData.Tags != null)
            {
                foreach (string tag in prefabData.Tags)
                {
                    HandleTag(map, prefabData, tag);
                }
            }
        }

        private static void HandleTag(Map map, PrefabPlacementData prefabData, string tag)
        {
            // Any other tag is ignored.
            if (tag == "XENOLITH_ALTAR")
            {
                XenoidBiome.HandleTags(map, prefabData);
            }
        }

        /// <summary>
        /// Instance method, unlike the static handlers. It returns false when Tags is null,
        /// otherwise whether the list contains the exact tag.
        /// </summary>
        private bool HasTag(PrefabPlacementData prefabData, string tag)
        {
            if (prefabData.Tags == null)
            {
                return false;
            }
            if (prefabData.Tags.Contains(tag))
            {
                return true;
            }
            return false;
        }
    }
}
