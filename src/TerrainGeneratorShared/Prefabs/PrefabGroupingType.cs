/*
 * Prefab grouping modes; NULL is the zero default and RANDOM is one.
 */
namespace TerrainGeneratorShared.Prefabs
{
    public enum PrefabGroupingType : int
    {
        NULL,
        RANDOM,
    }
}
