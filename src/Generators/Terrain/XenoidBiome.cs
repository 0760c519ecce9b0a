using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using TerrainGeneratorShared.Prefabs;

namespace SignsOfLife.Generators.Terrain
{
    /// <summary>
    /// World-gen handling of the Xenoid prefabs' tags.
    /// </summary>
    static class XenoidBiome
    {
        /// <summary>
        /// XENOLITH_ALTAR: a xenolith stands on the altar, centred on the seated prefab with its
        /// base on the prefab's first pivot row (the prefab's bottom row when it has no pivot).
        /// </summary>
        public static void HandleTags(Map map, PrefabPlacementData prefabData)
        {
            StaticPrefab xenolith = StaticPrefab.GetNewStaticPrefabByStaticPrefabType(StaticPrefabType.XENOLITH);
            int baseTileY = prefabData.WorldPlacementY + prefabData.TilePrefabData.TileHeight;
            if (prefabData.PivotPoints != null && prefabData.PivotPoints.Count > 0)
                baseTileY = prefabData.WorldPlacementY + prefabData.PivotPoints[0].OffsetY;

            int tileX = prefabData.WorldPlacementX + prefabData.TilePrefabData.TileWidth / 2 - xenolith.TileWidth / 2;
            map.AddStaticPrefab(xenolith, new IntPoint(tileX, baseTileY - xenolith.TileHeight));
        }
    }
}
