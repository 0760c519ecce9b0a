/*
 * Defines the fixed set of overlay kinds placed over tiles, each pairing a byte id with a drop id,
 * an OverlayStyle and a blob flag. Instances add themselves by id to a static dictionary as they
 * are built. GetMaterialTypeByID maps a stored id back to its instance and falls back to NULL for
 * ids with no entry.
 */
using System;
using System.Collections.Generic;

namespace SignsOfLife.Types
{
    class OverlayType
    {
        /// <summary>
        /// Declared before the instances so that it already exists when their constructors add to
        /// it.
        /// </summary>
        private static Dictionary<byte, OverlayType> _overlayTypeDict = new Dictionary<byte, OverlayType>();

        /// <summary>
        /// NULL is the only instance whose style is not OverlayStyle.ORE.
        /// </summary>
        public static readonly OverlayType NULL = new OverlayType(0, 0, OverlayStyle.NULL, false);

        /// <summary>
        /// Ids start at 2, so id 1 has no entry and looks up as NULL.
        /// </summary>
        public static readonly OverlayType COPPER_ORE = new OverlayType(2, 15000, OverlayStyle.ORE, true);
        public static readonly OverlayType IRON_ORE = new OverlayType(3, 15001, OverlayStyle.ORE, true);
        public static readonly OverlayType LEAD_ORE = new OverlayType(4, 15002, OverlayStyle.ORE, true);
        public static readonly OverlayType TIN_ORE = new OverlayType(5, 15003, OverlayStyle.ORE, true);
        public static readonly OverlayType SILVER_ORE = new OverlayType(6, 15004, OverlayStyle.ORE, true);
        public static readonly OverlayType ANTHRACITE_ORE = new OverlayType(7, 15005, OverlayStyle.ORE, false);
        public static readonly OverlayType BAUXITE_ORE = new OverlayType(8, 15007, OverlayStyle.ORE, true);
        public static readonly OverlayType GOLD_ORE = new OverlayType(9, 15006, OverlayStyle.ORE, false);
        public static readonly OverlayType COAL_ORE = new OverlayType(10, 15008, OverlayStyle.ORE, true);

        public static readonly OverlayType BONE = new OverlayType(11, 2008, OverlayStyle.ORE, false);
        public static readonly OverlayType AMBER = new OverlayType(12, 2034, OverlayStyle.ORE, false);
        public static readonly OverlayType BORNITE_ORE = new OverlayType(13, 15009, OverlayStyle.ORE, true);
        public static readonly OverlayType XENITE_ORE = new OverlayType(14, 15010, OverlayStyle.ORE, true);
        public static readonly OverlayType BIOFUEL = new OverlayType(15, 2071, OverlayStyle.ORE, false);
        public static readonly OverlayType PLATINUM_ORE = new OverlayType(16, 15012, OverlayStyle.ORE, true);

        private readonly byte value;

        /// <summary>
        /// Only stored here and returned by GetDropID; its numbers are separate from the byte
        /// value.
        /// </summary>
        private readonly int dropId;
        private readonly OverlayStyle overlayStyle;
        /// <summary>
        /// Read only through IsBlob and set per instance, for example true for copper and false for
        /// gold.
        /// </summary>
        private readonly bool isBlob;

        public OverlayType(byte value, int dropId, OverlayStyle overlayStyle, bool isBlob)
        {
            this.value = value;
            this.dropId = dropId;
            this.overlayStyle = overlayStyle;
            this.isBlob = isBlob;
            // This throws on a duplicate id, so a new overlay needs an unused byte.
            _overlayTypeDict.Add(value, this);
        }

        public override string ToString()
        {
            throw new Exception();
        }

        public static OverlayType GetMaterialTypeByID(byte id)
        {
            if (_overlayTypeDict.ContainsKey(id))
            {
                return _overlayTypeDict[id];
            }
            else {
                return NULL;
            }
        }

        public byte GetValue()
        {
            return value;
        }

        public int GetDropID()
        {
            return dropId;
        }

        public bool IsBlob()
        {
            return isBlob;
        }

        public OverlayStyle GetOverlayStyle()
        {
            return overlayStyle;
        }
    }
}
