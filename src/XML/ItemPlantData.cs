/*
 * Stores a plant's ID, name, seed and fruit item type IDs and a seedling grow-time range in public
 * fields, which the constructor sets once.
 */
using System.Collections.Generic;

namespace SignsOfLife.XML
{
    class ItemPlantData
    {
        public int _id;
        public string _name;
        public int _seedItemTypeID;
        public int _fruitItemTypeID;
        public int _minSeedlingGrowSeconds;
        public int _maxSeedlingGrowSeconds;

        public ItemPlantData(int id, string name, List<BushLeafClusterData> leafClusterDatas, List<BushTrunkData> smallTrunkDatas, List<BushTrunkData> mediumTrunkDatas, List<BushTrunkData> largeTrunkDatas, int seedItemTypeID, int fruitItemTypeID, int minSeedlingGrowSeconds, int maxSeedlingGrowSeconds)
        {
            _id = id;
            _name = name;
            _seedItemTypeID = seedItemTypeID;
            _fruitItemTypeID = fruitItemTypeID;
            // The minimum and maximum are kept as given; nothing here ensures that min ≤ max.
            _minSeedlingGrowSeconds = minSeedlingGrowSeconds;
            _maxSeedlingGrowSeconds = maxSeedlingGrowSeconds;
        }
    }
}
