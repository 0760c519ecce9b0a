/*
 * Describes one group of living-entity types that may spawn together, with its weight for weighted
 * random selection through IWeighted and the tile conditions it accepts. Initialize turns the
 * configured covering IDs into CoveringType objects and must run after ValidTileCoveringIDs is
 * filled. Each call appends again, so running it twice duplicates entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Utils;
using SignsOfLife.Types;
using SignsOfLife.Entities;

namespace SignsOfLife.Maps
{
    class SpawnGroup : IWeighted
    {
        public bool EnsureSurface;
        public bool EnsureUnderground;
        public List<WeightedRandomLivingEntity> WeightedLivingEntityTypes = new List<WeightedRandomLivingEntity>();
        private int _weight = 1;
        public List<int> ValidTileIDs = new List<int>();
        public List<int> ValidTileCoveringIDs = new List<int>();
        public List<CoveringType> ValidTileCoveringTypes = new List<CoveringType>();
        public float MinLightLevel = -1;
        public float MaxLightLevel = -1;
        public int MinTileHeight = -1;
        public int MaxTileHeight = -1;
        public int MinTileX = -1;
        public int MaxTileX = -1;
        public string FlatnessRegion;
        public SpawnGroup()
        {
        }

        /// <summary>
        /// Each ID is narrowed to a byte before lookup, so only values 0..255 map as intended.
        /// </summary>
        public void Initialize()
        {
            foreach (int coveringTypeID in this.ValidTileCoveringIDs)
            {
                CoveringType coveringType = CoveringType.GetMaterialTypeByID((byte)coveringTypeID);
                this.ValidTileCoveringTypes.Add(coveringType);
            }
        }

        /// <summary>
        /// An empty ValidTileIDs list accepts no tile, unlike the covering check below, where an
        /// empty list accepts any covering.
        /// </summary>
        public bool IsValidTileID(int tileID)
        {
            if (this.ValidTileIDs.Contains(tileID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null or empty list means any covering type is accepted.
        /// </summary>
        public bool IsValidTileCoveringType(CoveringType coveringType)
        {
            if (this.ValidTileCoveringTypes == null || this.ValidTileCoveringTypes.Count == 0)
            {
                return true;
            }
            if (this.ValidTileCoveringTypes.Contains(coveringType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts at 1 and is used as this group's weight in weighted selection.
        /// </summary>
        public int Weight
        {
            get { return this._weight; }
            set { this._weight = value; }
        }
    }
}
