/*
 * Holds static lookup tables for biome data, background object types and bush and tree data, and
 * picks a background object type that fits a cluster's base width. The registration methods fill
 * the dictionaries, and the getters return null instead of throwing on a missing key.
 * FindFittingBackgroundObject returns its chosen scale through the static _lastScale field, so a
 * caller must read that field right after the call and before the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using SignsOfLife.XML;
using SignsOfLife.Tiles;
using SignsOfLife.Background;
using SignsOfLife.Utils;

namespace SignsOfLife.Background
{
    class BiomeHandler
    {
        /// <summary>
        /// Keyed by each biome's BiomeType. The first entry added for a type wins, and later ones
        /// are ignored.
        /// </summary>
        private static Dictionary<BiomeType, SignsOfLife.Entities.Items.Armor.BiomeData> _biomeDataByTypeDict = new Dictionary<BiomeType, SignsOfLife.Entities.Items.Armor.BiomeData>();
        /// <summary>
        /// Keyed by ImageName, with the same first-one-wins rule for duplicate names.
        /// </summary>
        private static Dictionary<String, BackgroundObjectType> _backgroundObjectTypeByImageNameDict = new Dictionary<String, BackgroundObjectType>();


        /// <summary>
        /// The scale rolled for the most recent pick of FindFittingBackgroundObject. It is left
        /// unchanged when that method returns null.
        /// </summary>
        public static float _lastScale = 0.0f;
        public static void AddBackgroundObjectToDict(BackgroundObjectType backgroundObjectType)
        {
            if (!_backgroundObjectTypeByImageNameDict.ContainsKey(backgroundObjectType.ImageName))
            {
                _backgroundObjectTypeByImageNameDict.Add(backgroundObjectType.ImageName, backgroundObjectType);
            }
        }

        public static void AddBiomeDataToDict(SignsOfLife.Entities.Items.Armor.BiomeData biomeData)
        {
            if (!_biomeDataByTypeDict.ContainsKey(biomeData.BiomeType))
            {
                _biomeDataByTypeDict.Add(biomeData.BiomeType, biomeData);
            }
        }

        public static SignsOfLife.Entities.Items.Armor.BiomeData GetBiomeDataByBiomeType(BiomeType biomeType)
        {
            if (_biomeDataByTypeDict.ContainsKey(biomeType))
            {
                return _biomeDataByTypeDict[biomeType];
            }
            return null;
        }

        public static BackgroundObjectType GetBackgroundObjectTypeByName(String backgroundObjectTypeName)
        {
            if (_backgroundObjectTypeByImageNameDict.ContainsKey(backgroundObjectTypeName))
            {
                return _backgroundObjectTypeByImageNameDict[backgroundObjectTypeName];
            }
            return null;
        }

        /// <summary>
        /// Finds a fitting background-object
        /// </summary>
        public static BackgroundObjectType FindFittingBackgroundObject(SignsOfLife.Entities.Items.Armor.BiomeData newBiomeData, BackgroundObjectCluster cluster, int baseWidth, Tile tile)
        {
            // find compatible by scalewise offset
            List<BackgroundObjectType> _compatible = new List<BackgroundObjectType>();
            List<float> _compatibleScale = new List<float>();

            // Each candidate of the cluster's type gets one random scale in [MinScale, MaxScale).
            // It fits if its scaled base span fits baseWidth: BaseStartX 10, BaseEndX 50 and scale
            // 1.5 give 60, which passes only for a baseWidth of 60 or more.
            foreach (BackgroundObjectType bgt in newBiomeData.BackgroundObjectTypes)
            {
                if (bgt.Type == cluster.Type)
                {
                    float scale = (float)(MathUtils.random.NextDouble() * (bgt.MaxScale - bgt.MinScale) + bgt.MinScale);
                    if (((bgt.BaseEndX - bgt.BaseStartX) * scale) <= baseWidth)
                    {
                        _compatibleScale.Add(scale);
                        _compatible.Add(bgt);
                    }
                }
            }

            if (_compatible.Count > 0)
            {
                // The two lists stay index-aligned, so the chosen type's index recovers the scale
                // rolled for it. IndexOf returns the first match, so this lines up only while a
                // type is not listed twice in the biome.
                var newObj = WeightedRandomization.Choose(_compatible.Cast<IWeighted>().ToList(), MathUtils.random) as BackgroundObjectType;
                int ind = _compatible.IndexOf(newObj);
                _lastScale = _compatibleScale[ind];
                return newObj;
            }
            return null;
        }

        /// <summary>
        /// These lists and dictionaries have no initializer here and stay null until they are
        /// assigned from outside this class.
        /// </summary>
        public static List<BushTrunkData> BushTrunkDataList { get; set; }
        public static List<BushLeafClusterData> BushLeafClusterDataList { get; set; }
        public static Dictionary<int, BushTrunkData> BushTrunkDataDict { get; set; }
        public static Dictionary<int, BushLeafClusterData> BushLeafClusterDataDict { get; set; }
        public static Dictionary<int, BushData> BushDataDict { get; set; }
        public static Dictionary<int, TreeData> TreeDataDict { get; set; }
        public static Dictionary<int, BushData> BushDataBySeedTypeIDDict { get; set; }
        public static Dictionary<int, TreeData> TreeDataBySeedTypeIDDict { get; set; }
        public static Dictionary<int, BushData> BushDataByFruitTypeIDDict { get; set; }

        /// <summary>
        /// Requires BushTrunkDataDict to be assigned first. An unknown id yields null, and the same
        /// holds for the leaf-cluster lookup below.
        /// </summary>
        public static BushTrunkData GetBushTrunkDataByID(int id)
        {
            if (BushTrunkDataDict.ContainsKey(id))
            {
                return BushTrunkDataDict[id];
            }
            return null;
        }
        public static BushLeafClusterData GetBushLeafClusterDataByID(int id)
        {
            if (BushLeafClusterDataDict.ContainsKey(id))
            {
                return BushLeafClusterDataDict[id];
            }
            return null;
        }

    }
}
