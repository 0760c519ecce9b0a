/*
 * Static helpers that create a new static prefab by forwarding to StaticPrefab.
 */
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items
{
    internal class StaticPrefabHandler
    {
        public static StaticPrefab GetNewStaticPrefabByStaticPrefabType(StaticPrefabType staticPrefabType)
        {
            return StaticPrefab.GetNewStaticPrefabByStaticPrefabType(staticPrefabType);
        }

        public static StaticPrefab GetNewStaticPrefabByStaticPrefabTypeID(int staticPrefabTypeId)
        {
            // The int is cast straight to StaticPrefabType, so any value passes the cast, even one
            // that matches no enum member.
            return GetNewStaticPrefabByStaticPrefabType((StaticPrefabType)staticPrefabTypeId);
        }
    }
}
