/*
 * Wraps the static prefab type a blueprint produces; the type is fixed in the constructor and
 * exposed read-only.
 */
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Crafting
{
    internal class ResultBlueprintStaticPrefab
    {
        private StaticPrefabType _staticPrefabType;

        public ResultBlueprintStaticPrefab(StaticPrefabType staticPrefabType)
        {
            _staticPrefabType = staticPrefabType;
        }

        public StaticPrefabType StaticPrefabType
        {
            get
            {
                return _staticPrefabType;
            }
        }
    }
}
