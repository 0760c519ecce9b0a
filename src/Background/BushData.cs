using System.Collections.Generic;
using SignsOfLife.XML;

namespace SignsOfLife.Background
{
    /// <summary>
    /// A bush species: the plant definition plus the leaf clusters and the small, medium and
    /// large trunks its bushes are built from.
    /// </summary>
    class BushData : ItemPlantData
    {
        public List<BushLeafClusterData> _leafClusterDatas;
        public List<BushTrunkData> _smallTrunkDatas;
        public List<BushTrunkData> _mediumTrunkDatas;
        public List<BushTrunkData> _largeTrunkDatas;

        public BushData(int id, string name, List<BushLeafClusterData> leafClusterDatas, List<BushTrunkData> smallTrunkDatas, List<BushTrunkData> mediumTrunkDatas, List<BushTrunkData> largeTrunkDatas, int seedItemTypeID, int fruitItemTypeID, int minSeedlingGrowSeconds, int maxSeedlingGrowSeconds)
            : base(id, name, leafClusterDatas, smallTrunkDatas, mediumTrunkDatas, largeTrunkDatas, seedItemTypeID, fruitItemTypeID, minSeedlingGrowSeconds, maxSeedlingGrowSeconds)
        {
            _leafClusterDatas = leafClusterDatas;
            _smallTrunkDatas = smallTrunkDatas;
            _mediumTrunkDatas = mediumTrunkDatas;
            _largeTrunkDatas = largeTrunkDatas;
        }
    }
}
