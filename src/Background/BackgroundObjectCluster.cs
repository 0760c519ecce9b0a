using SignsOfLife.Utils;

namespace SignsOfLife.Background
{
    /// <summary>
    /// A group of background objects of one type spread over ClusterWidth pixels, between
    /// ClusterMinCount and ClusterMaxCount of them; biomes pick clusters by weight.
    /// </summary>
    class BackgroundObjectCluster : IWeighted
    {
        public BackgroundObjectCluster(string type, int weight, float clusterWidth, int clusterMinCount, int clusterMaxCount)
        {
            Type = type;
            Weight = weight;
            ClusterWidth = clusterWidth;
            ClusterMinCount = clusterMinCount;
            ClusterMaxCount = clusterMaxCount;
        }

        public string Type { get; set; }

        public int Weight { get; set; }

        public float ClusterWidth { get; set; }

        public int ClusterMinCount { get; set; }

        public int ClusterMaxCount { get; set; }
    }
}
