/*
 * Holds one tree type's settings: ID, name, seed item type ID, a wood type string and eight
 * min/max pairs of grow times for the tree, seedling, fruit, sap and four limb levels. Everything
 * is a public field that the constructor fills once, without checks.
 */
namespace SignsOfLife.XML
{
    class TreeData
    {
        public int _id;
        public string _name;
        public int _seedItemTypeID;
        public int _minGrowSeconds;
        public int _maxGrowSeconds;
        public int _minSeedlingGrowSeconds;
        public int _maxSeedlingGrowSeconds;
        public int _minGrowFruitSeconds;
        public int _maxGrowFruitSeconds;
        public int _minGrowSapSeconds;
        public int _maxGrowSapSeconds;
        /// <summary>
        /// This field sits among the others here, but it is the last constructor parameter.
        /// </summary>
        public string _woodTypeString;
        public int _minPrimaryLimbGrowSeconds;
        public int _maxPrimaryLimbGrowSeconds;
        public int _minSecondaryLimbGrowSeconds;
        public int _maxSecondaryLimbGrowSeconds;
        public int _minTertiaryLimbGrowSeconds;
        public int _maxTertiaryLimbGrowSeconds;
        public int _minTipLimbGrowSeconds;
        public int _maxTipLimbGrowSeconds;

        /// <summary>
        /// After id and name come seventeen int arguments: the seed item type ID, then min before
        /// max for each pair, in the order grow, seedling, fruit, sap, primary, secondary,
        /// tertiary, tip. The wood type string comes last. Because these are all ints, swapped
        /// arguments still compile and silently land in the wrong fields.
        /// </summary>
        public TreeData(int id, string name, int seedItemTypeID, int minGrowSeconds, int maxGrowSeconds, int minSeedlingGrowSeconds, int maxSeedlingGrowSeconds, int minGrowFruitSeconds, int maxGrowFruitSeconds, int minGrowSapSeconds, int maxGrowSapSeconds, int minPrimaryLimbGrowSeconds, int maxPrimaryLimbGrowSeconds, int minSecondaryLimbGrowSeconds, int maxSecondaryLimbGrowSeconds, int minTertiaryLimbGrowSeconds, int maxTertiaryLimbGrowSeconds, int minTipLimbGrowSeconds, int maxTipLimbGrowSeconds, string woodTypeString)
        {
            _id = id;
            _name = name;
            _seedItemTypeID = seedItemTypeID;
            _minGrowSeconds = minGrowSeconds;
            _maxGrowSeconds = maxGrowSeconds;
            _minSeedlingGrowSeconds = minSeedlingGrowSeconds;
            _maxSeedlingGrowSeconds = maxSeedlingGrowSeconds;
            _minGrowFruitSeconds = minGrowFruitSeconds;
            _maxGrowFruitSeconds = maxGrowFruitSeconds;
            _minGrowSapSeconds = minGrowSapSeconds;
            _maxGrowSapSeconds = maxGrowSapSeconds;
            _woodTypeString = woodTypeString;
            _minPrimaryLimbGrowSeconds = minPrimaryLimbGrowSeconds;
            _maxPrimaryLimbGrowSeconds = maxPrimaryLimbGrowSeconds;
            _minSecondaryLimbGrowSeconds = minSecondaryLimbGrowSeconds;
            _maxSecondaryLimbGrowSeconds = maxSecondaryLimbGrowSeconds;
            _minTertiaryLimbGrowSeconds = minTertiaryLimbGrowSeconds;
            _maxTertiaryLimbGrowSeconds = maxTertiaryLimbGrowSeconds;
            _minTipLimbGrowSeconds = minTipLimbGrowSeconds;
            _maxTipLimbGrowSeconds = maxTipLimbGrowSeconds;
        }
    }
}
