/*
 * Defines a fixed set of tile covering kinds. Each kind has a byte id plus lists of sprite names
 * for its center and slope variations. Every instance adds itself by id to a shared static
 * dictionary and bumps a shared counter when it is constructed, so a stored byte id can be turned
 * back into its instance with GetMaterialTypeByID. Sprite bounds are not resolved at construction:
 * RetrieveCenterVariationBounds and RetrieveSlopeVariationBounds must run before the matching
 * Get…VariationBounds call, which indexes the resolved list.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.Types
{
    class CoveringType
    {
        /// <summary>
        /// Static initializers run in textual order, so this zero is set before the six instances
        /// below increment it to 6; moving it below them would reset the count to zero.
        /// </summary>
        public static int TotalCoveringTypes = 0;
        
        private static readonly List<string> grassCenterVariationNames = new List<string>() { "fringe_grass_center_var0", "fringe_grass_center_var1", "fringe_grass_center_var2" };
        private static readonly List<string> grassSlopeVariationNames = new List<string>() { "fringe_grass_slope_var0", "fringe_grass_slope_var1", "fringe_grass_slope_var2" };

        private static readonly List<string> dirtPlantedVariationStrings = new List<string>() { "dirtPlanted" };

        private static readonly List<string> larvelCenterVariationNames = new List<string>() { "fringe_larval_center" };
        private static readonly List<string> larvelSlopeVariationNames = new List<string>() { "fringe_larval_slope" };

        private static readonly List<string> antTunnelCenterVariationNames = new List<string>() { "fringe_ant_tunnel_single" };
        private static readonly List<string> antTunnelSlopeVariationNames = new List<string>() { "fringe_ant_tunnel_slope" };

        private static readonly List<string> acidCenterVariationNames = new List<string>() { "fringe_acidNeutralizer_center" };
        private static readonly List<string> acidSlopeVariationNames = new List<string>() { "fringe_acidNeutralizer_slope" };

        /// <summary>
        /// This must stay above the instance fields, because each constructor adds to it and it
        /// would otherwise still be null.
        /// </summary>
        static Dictionary<byte, CoveringType> _coveringTypeDict = new Dictionary<byte, CoveringType>();

        public static readonly CoveringType NULL = new CoveringType(0, new List<string>(), new List<string>());
        public static readonly CoveringType GRASS = new CoveringType(1, grassCenterVariationNames, grassSlopeVariationNames);
        /// <summary>
        /// The same list serves for both center and slope, so both variation sets hold the single
        /// planted-dirt sprite.
        /// </summary>
        public static readonly CoveringType DIRT_PLANTED = new CoveringType(2, dirtPlantedVariationStrings, dirtPlantedVariationStrings);
        public static readonly CoveringType LARVAL_OVERLAY = new CoveringType(3, larvelCenterVariationNames, larvelSlopeVariationNames);
        public static readonly CoveringType ANT_TUNNEL_OVERLAY = new CoveringType(4, antTunnelCenterVariationNames, antTunnelSlopeVariationNames);
        public static readonly CoveringType ACID_NEUTRALIZER = new CoveringType(5, acidCenterVariationNames, acidSlopeVariationNames);

        private readonly byte value;

        private readonly byte numVariations;

        private readonly List<string> centerVariationNames;
        private readonly List<string> slopeVariationNames;
        private List<Rectangle> centerVariationBounds;
        private List<Rectangle> slopeVariationBounds;

        public CoveringType(byte value, List<string> centerVariationNames, List<string> slopeVariationNames)
        {
            this.value = value;
            // Dictionary.Add throws on a duplicate id, so each id can belong to only one instance.
            _coveringTypeDict.Add(value, this);

            // The variation count comes from the center list alone, and the byte cast wraps any
            // count above 255.
            numVariations = (byte)centerVariationNames.Count;

            this.centerVariationNames = centerVariationNames;
            this.slopeVariationNames = slopeVariationNames;

            TotalCoveringTypes++;
        }

        public override string ToString()
        {
            throw new Exception();
        }

        public void RetrieveSlopeVariationBounds()
        {
            // This replaces any earlier list, and entries are added in name order so index i maps
            // to slopeVariationNames[i].
            slopeVariationBounds = new List<Rectangle>(slopeVariationNames.Count);
            foreach (String spriteName in slopeVariationNames)
            {
                Rectangle bounds = ContentHandler.GetTileSprite(spriteName);
                slopeVariationBounds.Add(bounds);
            }
        }

        public void RetrieveCenterVariationBounds()
        {
            centerVariationBounds = new List<Rectangle>(centerVariationNames.Count);
            foreach (String spriteName in centerVariationNames)
            {
                Rectangle bounds = ContentHandler.GetTileSprite(spriteName);
                centerVariationBounds.Add(bounds);
            }
        }

        public Rectangle GetSlopeVariationBounds(int variationIndex)
        {
            // This throws if the retrieve method has not run yet, because the list is still null.
            // It also throws if the index is outside the list: any index for NULL, or 3 for GRASS,
            // whose indexes run from 0 to 2.
            return slopeVariationBounds[variationIndex];
        }

        public Rectangle GetCenterVariationBounds(int variationIndex)
        {
            return centerVariationBounds[variationIndex];
        }

        public static CoveringType GetMaterialTypeByID(byte id)
        {
            if (_coveringTypeDict.ContainsKey(id))
            {
                return _coveringTypeDict[id];
            }
            else
            {
                // An unknown id such as 6 falls back to NULL, which has zero variations.
                return NULL;
            }
        }

        public byte GetValue()
        {
            return value;
        }

        public byte GetNumVariations()
        {
            return numVariations;
        }
    }
}
