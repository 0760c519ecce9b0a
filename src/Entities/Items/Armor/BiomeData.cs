using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background;

namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Look of one biome from the biome data: its background object sheet, the background objects
    /// and clusters it places, its ground scatter by surface type and its tall grass sprites.
    /// </summary>
    class BiomeData
    {
        public string Name { get; set; }

        public BiomeType BiomeType { get; set; }

        public Texture2D BackgroundObjectsTexture { get; set; }

        public string BackgroundObjectsTexturePath { get; set; }

        public string BackgroundObjectsTextureMapPath { get; set; }

        public List<BackgroundObjectType> BackgroundObjectTypes { get; set; } = new List<BackgroundObjectType>();

        public List<BackgroundObjectCluster> BackgroundObjectClusters { get; set; } = new List<BackgroundObjectCluster>();

        public Dictionary<string, List<BackgroundObjectType>> GroundScatterTypeDict { get; set; } = new Dictionary<string, List<BackgroundObjectType>>();

        public string TallGrass32Name { get; set; }

        public string TallGrass64Name { get; set; }

        public string TallGrass128Name { get; set; }

        /// <summary>
        /// The ground scatter for a surface type; an unknown type has none.
        /// </summary>
        public List<BackgroundObjectType> GetGroundScatterTypeList(string type)
        {
            List<BackgroundObjectType> groundScatterTypes;
            if (GroundScatterTypeDict.TryGetValue(type, out groundScatterTypes))
            {
                return groundScatterTypes;
            }
            return new List<BackgroundObjectType>();
        }
    }
}
