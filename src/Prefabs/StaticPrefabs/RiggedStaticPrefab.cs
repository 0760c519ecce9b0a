namespace SignsOfLife.Prefabs.StaticPrefabs
{
    abstract class RiggedStaticPrefab : StaticPrefab
    {
        public RiggedStaticPrefab(string prefabName, int[,] tileData, StaticPrefabType staticPrefabType) : base(prefabName, tileData, staticPrefabType)
        {
        }
    }
}
