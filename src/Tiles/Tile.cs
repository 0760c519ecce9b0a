/*
 * Represents one map cell as a compact value type that holds a tile-config ID plus packed bytes
 * for sprite variant, rotation, health, flag, covering, overlay, cached neighbour masks and a set
 * of boolean bits. Nearly every property reads through TileData, which looks the ID up in Config
 * on each access, and substitutes a default when no config comes back. DrawBlob, DrawStretch,
 * DrawMeshSlope and DrawTileOverlay recompute an 8-bit neighbour mask through GetConnectionsByte
 * only while the CalcTile or CalcOverlay bit is set, store the updated struct back into the
 * caller's grid, and then choose a sprite rectangle from that mask. Blob drawing maps the mask
 * through _blobMap, so Init must have run before any blob is drawn. DrawLadder and
 * DrawElevatorShaft instead query neighbours from Map on every call and cache nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.XML;
using SignsOfLife.Utils;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Types;
using SignsOfLife.Entities;
using Microsoft.Xna.Framework.Content;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.UI;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// Because this is a struct, a Tile is copied on assignment, so state changed inside a method
    /// is kept in a grid only when the array element itself is the receiver or the method stores
    /// this back, as the draw methods do.
    /// </summary>
    struct Tile
    {
        /// <summary>
        /// Tile edge length in pixels. The draw methods use literal 32 and 16 for cell and
        /// half-cell offsets and for blob cell size rather than reading these constants.
        /// </summary>
        public const int WIDTH = 32;
        /// <summary>
        /// TILE_WIDTH and TileSize are aliases of WIDTH, and TILE_HEIGHT_HALF is 16 by integer
        /// division.
        /// </summary>
        public const int TILE_WIDTH = WIDTH;
        public const int TILE_HEIGHT = 32;
        public const int TILE_HEIGHT_HALF = TILE_HEIGHT / 2;
        public const int TileSize = WIDTH;

        //
        // Binary flags; for easy reference
        //
        // Ruleset for blob animation texture positioning, based off how cardinal and diagonal tiles are connected
        // 128 1  2
        // 64     4
        // 32 16  8
        //
        static byte BITWISE_NORTH = 1;
        static byte BITWISE_NORTH_EAST = 2;
        static byte BITWISE_EAST = 4;
        static byte BITWISE_SOUTH_EAST = 8;
        static byte BITWISE_SOUTH = 16;
        static byte BITWISE_SOUTH_WEST = 32;
        static byte BITWISE_WEST= 64;
        static byte BITWISE_NORTH_WEST = 128;

        /// <summary>
        /// Bit values inside _bitwisePackedBooleans. They are separate from the direction bits
        /// above even though the numeric values overlap; each boolean property sets its bit with OR
        /// and clears it with AND of the complement.
        /// </summary>
        static byte BITWISE_FLIP_OVERLAY_X = 1;
        static byte BITWISE_FLIP_OVERLAY_Y = 2;
        static byte BITWISE_FLIPPED = 4;
        static byte BITWISE_CALCBLOB = 8;
        static byte BITWISE_CALCOVERLAY = 16;

        static byte BITWISE_SLOPE_LEFT = 32;

        /// <summary>
        /// Config key for this tile, where 0 means air (see IsAir). Stored as short, so the
        /// constructor's cast keeps only the low 16 bits of a larger ID.
        /// </summary>
        public short TileDataID;

        /// <summary>
        /// Rotation in radians for RotByte 0 to 3, one quarter turn per step: 0, π/2, π and 3π/2.
        /// </summary>
        static float[] _cachedRotations = new float[]
        {
            0.0f,
            Microsoft.Xna.Framework.MathHelper.PiOver2,
            Microsoft.Xna.Framework.MathHelper.Pi,
            Microsoft.Xna.Framework.MathHelper.Pi + Microsoft.Xna.Framework.MathHelper.PiOver2
        };

        /// <summary>
        /// Maps each 8-bit neighbour mask (0 to 255) to a cell number in an 11-column blob sprite
        /// sheet. Entries are filled only by Init; an entry Init does not assign keeps the array
        /// default 0.
        /// </summary>
        static int[] _blobMap = new int[256];

        /// <summary>
        /// Index of the sprite variant chosen once at construction and passed to
        /// TileData.GetSpriteBounds when drawing.
        /// </summary>
        private byte _spriteBoundsIndex;
        private byte _rotByte;
        /// <summary>
        /// Starts at 4 in the constructor; nothing in this struct changes it except the Health
        /// setter.
        /// </summary>
        private byte _health;
        private TileFlag _tileFlag;
        /// <summary>
        /// Cached neighbour mask for the tile's own layer, exposed as ConnectionsByte and refreshed
        /// only while CalcTile is set.
        /// </summary>
        private byte _blobVal;
        /// <summary>
        /// Cached neighbour mask for the overlay (layer 4), exposed as OverlayConnectionsByte and
        /// refreshed only while CalcOverlay is set.
        /// </summary>
        private byte _overlayBlobVal;
        /// <summary>
        /// Holds the flip, overlay-flip and recalculation bits defined above, so five booleans
        /// share one byte.
        /// </summary>
        private byte _bitwisePackedBooleans;
        /// <summary>
        /// Byte-sized storage for the covering and overlay; the CoveringType and OverlayType
        /// properties convert to and from the full enums.
        /// </summary>
        private CoveringTypeByte _coveringTypeByte;
        private OverlayTypeByte _overlayTypeByte;

        /// <summary>
        /// Tile constructor
        /// </summary>
        /// <param name="tileData"> The tile data of the tile being constructed </param>
        public Tile(TileData tileData)
        {
            // Every field is assigned before CalcTile and CalcOverlay are set, since a struct
            // constructor must fully assign this before calling its own property setters.
            TileDataID = (short)tileData.ID;
            _rotByte = 0;
            // Picks a random visual variant once, so the tile keeps the same look on every frame
            // until it is rebuilt.
            _spriteBoundsIndex = tileData.GetRandomSpriteIndex();
            _coveringTypeByte = CoveringTypeByte.NULL;
            _overlayTypeByte = OverlayTypeByte.NULL;
            _health = 4;
            _tileFlag = TileFlag.NULL;
            _blobVal = 0;
            _overlayBlobVal = 0;
            _bitwisePackedBooleans = 0;
            // Both recalculation bits start set, so the first draw of a new tile computes its
            // connection masks instead of using the zero defaults.
            CalcTile = true;
            CalcOverlay = true;
        }

        /// <summary>
        /// Gets the tile config corresponding to the current tile.
        /// </summary>
        private TileData GetTileData()
        {
            // The struct holds only the ID, so every TileData read comes through here, and a
            // property that reads TileData twice makes two Config lookups.
            return Config.GetTileConfigData(TileDataID);
        }

        public void HandleOverlay()
        {
            // Each overlay axis is mirrored with an independent 50% chance; starting from cleared
            // bits, the four orientations are equally likely. Bits already set are never cleared
            // here.
            if (MathUtils.random.NextDouble() < 0.5)
            {
                _bitwisePackedBooleans |= BITWISE_FLIP_OVERLAY_X;
            }

            if (MathUtils.random.NextDouble() < 0.5)
            {
                _bitwisePackedBooleans |= BITWISE_FLIP_OVERLAY_Y;
            }
        }

        /// <summary>
        /// Gets the tile ID
        /// </summary>
        public int TileID
        {
            // Returns the stored short ID widened to int.
            get { return TileDataID; }
        }

        /// <summary>
        /// Gets the density of the tile.
        /// </summary>
        public int GetDensity()
        {
            // This and the similar properties below read a single TileData field and fall back to
            // a default when Config returns no config for the ID; density falls back to 0.
            return TileData?.Density ?? 0;
        }

        /// <summary>
        /// Gets whether the tile is a dummy tile (i.e. part of a larger group of tiles).
        /// </summary>
        public bool IsDummy
        {
            // Unlike the other flags, a missing config reports true here, so an ID without config
            // counts as a dummy.
            get { return TileData?.IsDummy ?? true; }
        }

        /// <summary>
        /// Gets the sprite bounds of the tile.
        /// </summary>
        public Rectangle SpriteBounds
        {
            // Uses the variant index chosen at construction; Rectangle.Empty is returned when
            // there is no config.
            get { return TileData?.GetSpriteBounds(_spriteBoundsIndex) ?? Rectangle.Empty; }
        }

        /// <summary>
        /// Gets the tile ID of the slope tile that matches with this tile.
        /// </summary>
        public int SlopeMatchingTileID
        {
            // Reports -1 when there is no config.
            get { return TileData == null ? -1 : TileData.SlopeMatchingTileID; }
        }

        /// <summary>
        /// Gets whether the tile has fringe.
        /// </summary>
        public bool HasFringe
        {
            // False when there is no config.
            get { return TileData?.HasFringe ?? false; }
        }

        /// <summary>
        /// Gets the variable indicating which priority this tile has when determining which tile to fashion a fringe for (higher priority means it is more likely to be favored).
        /// </summary>
        public int FringePriority
        {
            // 0 when there is no config, which is also the lowest default priority any config-less
            // tile can present.
            get { return TileData?.FringePriority ?? 0; }
        }

        /// <summary>
        /// Gets whether the tile is a slope tile or not.
        /// </summary>
        public bool IsSlope
        {
            get { return TileData?.IsSlope ?? false; }
        }

        /// <summary>
        /// Gets whether the tile is a ladder tile or not.
        /// </summary>
        public bool IsLadder
        {
            get { return TileData?.IsLadder ?? false; }
        }

        /// <summary>
        /// Gets whether the tile is part elevator shaft or not
        /// </summary>
        public bool IsElevatorShaft
        {
            get { return TileData?.IsElevatorShaft ?? false; }
        }

        /// <summary>
        /// Gets whether the tile is part of an elevator floor
        /// </summary>
        public bool IsElevatorFloor
        {
            get { return TileData?.IsElevatorFloor ?? false; }
        }
        
        /// <summary>
        /// Gets or sets whether the tile has been flipped horizontally or not.
        /// </summary>
        public bool Flipped
        {
            // The getter reports false whenever there is no config, even if the bit is set, while
            // the setter writes the bit regardless; FlipOverlayX, FlipOverlayY, CalcTile and
            // CalcOverlay follow the same pattern.
            get
            {
                if (TileData == null)
                {
                    return false;
                }

                return (_bitwisePackedBooleans & BITWISE_FLIPPED) == BITWISE_FLIPPED;
            }
            set
            {
                if (value)
                {
                    _bitwisePackedBooleans |= BITWISE_FLIPPED;
                }
                else
                {
                    // The cast is needed because ~ on a byte yields an int; AND with the
                    // complement clears only the FLIPPED bit and leaves the other packed bits
                    // unchanged.
                    _bitwisePackedBooleans &= (byte)~BITWISE_FLIPPED;
                }
            }
        }

        /// <summary>
        /// Gets or sets the byte that represents how the tile is rotated.
        /// </summary>
        public byte RotByte
        {
            // Expected to be 0 to 3: DrawMeshSlope indexes _cachedRotations with it directly,
            // while DrawStretch falls back to no rotation for larger values.
            get { return _rotByte; }
            set { _rotByte = value; }
        }

        /// <summary>
        /// Gets or sets whether the overlay is flipped horizontally or not.
        /// </summary>
        public bool FlipOverlayX
        {
            get
            {
                if (TileData == null)
                {
                    return false;
                }

                // True only when the FLIP_OVERLAY_X bit is set and a config exists.
                return (_bitwisePackedBooleans & BITWISE_FLIP_OVERLAY_X) == BITWISE_FLIP_OVERLAY_X;
            }
            set
            {
                if (value)
                {
                    _bitwisePackedBooleans |= BITWISE_FLIP_OVERLAY_X;
                }
                else
                {
                    _bitwisePackedBooleans &= (byte)~BITWISE_FLIP_OVERLAY_X;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the overlay is flipped vertically or not.
        /// </summary>
        public bool FlipOverlayY
        {
            get
            {
                if (TileData == null)
                {
                    return false;
                }

                return (_bitwisePackedBooleans & BITWISE_FLIP_OVERLAY_Y) == BITWISE_FLIP_OVERLAY_Y;
            }
            set
            {
                if (value)
                {
                    _bitwisePackedBooleans |= BITWISE_FLIP_OVERLAY_Y;
                }
                else
                {
                    _bitwisePackedBooleans &= (byte)~BITWISE_FLIP_OVERLAY_Y;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the tile needs to calculate its blob (usually because one of its neighbor changed).
        /// </summary>
        public bool CalcTile
        {
            // The draw methods test and clear this bit; setting it from outside forces the next
            // draw to recompute ConnectionsByte.
            get
            {
                if (TileData == null)
                {
                    return false;
                }

                return (_bitwisePackedBooleans & BITWISE_CALCBLOB) == BITWISE_CALCBLOB;
            }
            set
            {
                if (value)
                {
                    _bitwisePackedBooleans |= BITWISE_CALCBLOB;
                }
                else
                {
                    _bitwisePackedBooleans &= (byte)~BITWISE_CALCBLOB;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the tile needs to calculate its overlay blob (usually because one of its neighbor changed).
        /// </summary>
        public bool CalcOverlay
        {
            // Tested and cleared by DrawTileOverlay; setting it forces the overlay mask to be
            // recomputed on the next overlay draw.
            get
            {
                if (TileData == null)
                {
                    return false;
                }

                return (_bitwisePackedBooleans & BITWISE_CALCOVERLAY) == BITWISE_CALCOVERLAY;
            }
            set
            {
                if (value)
                {
                    _bitwisePackedBooleans |= BITWISE_CALCOVERLAY;
                }
                else
                {
                    _bitwisePackedBooleans &= (byte)~BITWISE_CALCOVERLAY;
                }
            }
        }

        /// <summary>
        /// Determines whether the tile is a slope.
        /// </summary>
        /// <returns> Whether the tile is a slope or not </returns>
        /// <param name="entity"> The entity </param>
        public bool DetermineIfIsSlope(Map map, DynamicEntity entity, int direction, int tileLocX, int tileLocY)
        {
            // Returns the config's IsSlope flag, which is false when there is no config.
            if (IsSlope)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws a stretched variant (blobs variant that's lacking the center non-centered tiles).
        /// </summary>
        public void DrawStretch(ref SpriteBatch spriteBatch, ref Texture2D texture, Map map, int tileLocX, int tileLocY, float drawX, float drawY, int layer, ref Tile[,] tiles)
        {
            // The mask is recomputed once per invalidation: the bit is cleared, the new mask
            // cached in ConnectionsByte, and the struct stored back so later frames skip
            // GetConnectionsByte.
            if (CalcTile)
            {
                CalcTile = false;
                ConnectionsByte = GetConnectionsByte(map, tileLocX, tileLocY, layer);
                // Storing this back keeps the cleared bit and new mask in the grid even when the
                // method runs on a copy of the array element; without it both would be lost with
                // the copy and the mask would be rebuilt every frame.
                tiles[tileLocY, tileLocX] = this;
            }

            bool north;
            bool south;

            float rotation = 0f;
            // Guarded lookup: a RotByte of 4 or more leaves the rotation at 0 instead of reading
            // past the four-entry array.
            if (_cachedRotations.Length > _rotByte)
            {
                rotation = _cachedRotations[_rotByte];
            }

            // Chooses which two neighbours count as the stretch's ends for the current rotation.
            // Unrotated they are west and east; a quarter turn uses north and south; a half turn
            // swaps west and east; three quarters swaps north and south. Any value above 3 uses
            // the unrotated pairing.
            switch (RotByte)
            {
                case 0: { north = ((ConnectionsByte & BITWISE_WEST) != 0); south = ((ConnectionsByte & BITWISE_EAST) != 0); break; }
                case 1: { north = ((ConnectionsByte & BITWISE_NORTH) != 0); south = ((ConnectionsByte & BITWISE_SOUTH) != 0); break; }
                case 2: { north = ((ConnectionsByte & BITWISE_EAST) != 0); south = ((ConnectionsByte & BITWISE_WEST) != 0); break; }
                case 3: { north = ((ConnectionsByte & BITWISE_SOUTH) != 0); south = ((ConnectionsByte & BITWISE_NORTH) != 0); break; }
                default: { north = ((ConnectionsByte & BITWISE_WEST) != 0); south = ((ConnectionsByte & BITWISE_EAST) != 0); break; }
            }

            Rectangle rect;
            // Both ends connected selects the centre piece, one end selects the matching end
            // piece, and none selects the first regular sprite. For example, RotByte 0 with only a
            // west neighbour makes north true and south false, so StretchRightSpriteBounds is
            // drawn.
            if (north && south)
            {
                rect = TileData.StretchCenterSpriteBounds;
            }
            else if (north)
            {
                rect = TileData.StretchRightSpriteBounds;
            }
            else if (south)
            {
                rect = TileData.StretchLeftSpriteBounds;
            }
            else
            {
                rect = TileData.SpriteBounds[0];
            }

            // Drawing at the cell's top-left plus half the sprite size, with an origin of half the
            // sprite size, rotates the sprite about its centre, so a 32 by 32 piece stays inside
            // its cell at every quarter turn.
            int halfWidth = rect.Width / 2;
            int halfHeight = rect.Height / 2;
            spriteBatch.Draw(texture, new Vector2(drawX + halfWidth, drawY + halfHeight), new Rectangle?(rect), Color.White, rotation, new Vector2(halfWidth, halfHeight), Vector2.One, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Gets whether a tile matches the given tile ID
        /// </summary>
        /// <returns><c>true</c> if this instance does match tile the specified map tileID tileX tileY layer; otherwise, <c>false</c>.</returns>
        private bool DoesTileMatchUnsafe(Map map, int tileID, int tileX, int tileY, int layer)
        {
            // The layer number picks which grid to read: 0 uses GetTileUnsafe, 1 the modifiable
            // background, 2 the permanent background, and 4 compares overlays on the GetTileUnsafe
            // grid. Any other layer value returns false.
            if (layer == 0)
            {
                Tile tile = map.GetTileUnsafe(tileX, tileY);
                // IsAir is tested first so TileData is not read for an air cell. A neighbour
                // matches when it has the given ID or when either tile's MeshesWithTileID names
                // the other's ID, so meshing works even if only one of the two configs declares
                // it.
                if (!tile.IsAir() && (tile.TileID == tileID || tile.TileData.MeshesWithTileID == TileData.ID || TileData.MeshesWithTileID == tile.TileData.ID))
                {
                    return true;
                }
            }
            else if (layer == 1)
            {
                Tile tile = map.GetModifiableBackgroundTileUnsafe(tileX, tileY);
                if (!tile.IsAir() && (tile.TileID == tileID || tile.TileData.MeshesWithTileID == TileData.ID || TileData.MeshesWithTileID == tile.TileData.ID))
                {
                    return true;
                }
            }
            else if (layer == 2)
            {
                Tile tile = map.GetPermanentBackgroundTile(tileX, tileY);
                if (!tile.IsAir() && (tile.TileID == tileID || tile.TileData.MeshesWithTileID == TileData.ID || TileData.MeshesWithTileID == tile.TileData.ID))
                {
                    return true;
                }
            }
            else if (layer == 4)
            {
                Tile tile = map.GetTileUnsafe(tileX, tileY);
                // Overlay matching ignores tile IDs entirely: both overlays must be non-NULL and
                // equal, so two cells with different ores never connect, and a cell without an
                // overlay connects to nothing.
                if (!tile.IsAir() && tile.OverlayType != OverlayType.NULL && OverlayType != OverlayType.NULL && tile.OverlayType == OverlayType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Initializes Tile class.
        /// </summary>
        public static void Init()
        {
            // Must run once before any blob tile or blob overlay is drawn; until then every lookup
            // yields 0. Each index is a neighbour mask and each value a sheet cell, read by the
            // draw methods as column = value % 11 and row = value / 11, so _blobMap[255] = 12
            // means column 1, row 1.
            _blobMap[0] = 36;
            _blobMap[1] = 25;
            _blobMap[2] = 36;
            _blobMap[3] = 25;
            _blobMap[4] = 33;
            _blobMap[5] = 37;
            _blobMap[6] = 33;
            _blobMap[7] = 22;
            _blobMap[8] = 36;
            _blobMap[9] = 25;
            _blobMap[10] = 36;
            _blobMap[11] = 25;
            _blobMap[12] = 33;
            _blobMap[13] = 37;
            _blobMap[14] = 33;
            _blobMap[15] = 22;
            _blobMap[16] = 3;
            _blobMap[17] = 14;
            _blobMap[18] = 3;
            _blobMap[19] = 14;
            _blobMap[20] = 4;
            _blobMap[21] = 48;
            _blobMap[22] = 4;
            _blobMap[23] = 15;
            _blobMap[24] = 3;
            _blobMap[25] = 14;
            _blobMap[26] = 3;
            _blobMap[27] = 14;
            _blobMap[29] = 26;
            _blobMap[31] = 11;
            _blobMap[32] = 36;
            _blobMap[33] = 25;
            _blobMap[34] = 36;
            _blobMap[35] = 25;
            _blobMap[36] = 33;
            _blobMap[37] = 37;
            _blobMap[38] = 33;
            _blobMap[39] = 22;
            _blobMap[40] = 36;
            _blobMap[41] = 25;
            _blobMap[42] = 36;
            _blobMap[43] = 25;
            _blobMap[44] = 33;
            _blobMap[45] = 37;
            _blobMap[46] = 33;
            _blobMap[47] = 22;
            _blobMap[48] = 3;
            _blobMap[49] = 14;
            _blobMap[50] = 3;
            _blobMap[51] = 14;
            _blobMap[52] = 4;
            _blobMap[53] = 48;
            _blobMap[54] = 4;
            _blobMap[55] = 15;
            _blobMap[56] = 3;
            _blobMap[57] = 14;
            _blobMap[58] = 3;
            _blobMap[59] = 14;
            _blobMap[61] = 26;
            _blobMap[63] = 11;
            _blobMap[64] = 35;
            _blobMap[65] = 40;
            _blobMap[66] = 35;
            _blobMap[67] = 40;
            _blobMap[68] = 34;
            _blobMap[69] = 41;
            _blobMap[70] = 34;
            _blobMap[71] = 39;
            _blobMap[72] = 35;
            _blobMap[73] = 40;
            _blobMap[74] = 35;
            _blobMap[75] = 40;
            _blobMap[76] = 34;
            _blobMap[77] = 41;
            _blobMap[78] = 34;
            _blobMap[79] = 39;
            _blobMap[80] = 7;
            _blobMap[81] = 51;
            _blobMap[82] = 7;
            _blobMap[83] = 51;
            _blobMap[84] = 8;
            _blobMap[85] = 52;
            _blobMap[86] = 8;
            _blobMap[87] = 42;
            _blobMap[88] = 7;
            _blobMap[89] = 51;
            _blobMap[90] = 7;
            _blobMap[91] = 51;
            _blobMap[92] = 6;
            _blobMap[93] = 31;
            _blobMap[94] = 6;
            _blobMap[95] = 50;
            _blobMap[96] = 35;
            _blobMap[97] = 40;
            _blobMap[98] = 35;
            _blobMap[99] = 40;
            _blobMap[100] = 34;
            _blobMap[101] = 41;
            _blobMap[102] = 34;
            _blobMap[103] = 39;
            _blobMap[104] = 35;
            _blobMap[105] = 40;
            _blobMap[106] = 35;
            _blobMap[107] = 40;
            _blobMap[108] = 34;
            _blobMap[109] = 41;
            _blobMap[110] = 34;
            _blobMap[111] = 39;
            _blobMap[112] = 2;
            _blobMap[113] = 29;
            _blobMap[114] = 2;
            _blobMap[115] = 29;
            _blobMap[116] = 5;
            _blobMap[117] = 32;
            _blobMap[118] = 5;
            _blobMap[119] = 20;
            _blobMap[120] = 2;
            _blobMap[121] = 29;
            _blobMap[122] = 2;
            _blobMap[123] = 29;
            _blobMap[124] = 1;
            _blobMap[125] = 30;
            _blobMap[126] = 1;
            _blobMap[127] = 28;
            _blobMap[128] = 36;
            _blobMap[129] = 25;
            _blobMap[130] = 36;
            _blobMap[131] = 25;
            _blobMap[132] = 33;
            _blobMap[133] = 37;
            _blobMap[134] = 33;
            _blobMap[135] = 22;
            _blobMap[136] = 36;
            _blobMap[137] = 25;
            _blobMap[138] = 36;
            _blobMap[139] = 25;
            _blobMap[140] = 33;
            _blobMap[141] = 37;
            _blobMap[142] = 33;
            _blobMap[143] = 22;
            _blobMap[144] = 3;
            _blobMap[145] = 14;
            _blobMap[146] = 3;
            _blobMap[147] = 14;
            _blobMap[148] = 4;
            _blobMap[149] = 48;
            _blobMap[150] = 4;
            _blobMap[151] = 15;
            _blobMap[152] = 3;
            _blobMap[153] = 14;
            _blobMap[155] = 14;
            _blobMap[154] = 3;
            _blobMap[157] = 26;
            _blobMap[159] = 11;
            _blobMap[160] = 36;
            _blobMap[161] = 25;
            _blobMap[162] = 36;
            _blobMap[163] = 25;
            _blobMap[164] = 33;
            _blobMap[165] = 37;
            _blobMap[166] = 33;
            _blobMap[167] = 22;
            _blobMap[168] = 36;
            _blobMap[169] = 25;
            _blobMap[170] = 36;
            _blobMap[171] = 25;
            _blobMap[172] = 33;
            _blobMap[173] = 37;
            _blobMap[174] = 33;
            _blobMap[175] = 22;
            _blobMap[176] = 3;
            _blobMap[177] = 14;
            _blobMap[178] = 3;
            _blobMap[179] = 14;
            _blobMap[180] = 4;
            _blobMap[181] = 48;
            _blobMap[182] = 4;
            _blobMap[183] = 15;
            _blobMap[184] = 3;
            _blobMap[185] = 14;
            _blobMap[186] = 3;
            _blobMap[187] = 14;
            _blobMap[189] = 26;
            _blobMap[191] = 11;
            _blobMap[192] = 35;
            _blobMap[193] = 24;
            _blobMap[194] = 35;
            _blobMap[195] = 24;
            _blobMap[196] = 34;
            _blobMap[197] = 38;
            _blobMap[198] = 34;
            _blobMap[199] = 23;
            _blobMap[200] = 35;
            _blobMap[201] = 24;
            _blobMap[202] = 35;
            _blobMap[203] = 24;
            _blobMap[204] = 34;
            _blobMap[205] = 38;
            _blobMap[206] = 34;
            _blobMap[207] = 23;
            _blobMap[208] = 7;
            _blobMap[209] = 18;
            _blobMap[210] = 7;
            _blobMap[211] = 18;
            _blobMap[212] = 8;
            _blobMap[213] = 43;
            _blobMap[214] = 8;
            _blobMap[215] = 19;
            _blobMap[216] = 7;
            _blobMap[217] = 18;
            _blobMap[218] = 7;
            _blobMap[219] = 18;
            _blobMap[220] = 6;
            _blobMap[221] = 9;
            _blobMap[222] = 6;
            _blobMap[223] = 17;
            _blobMap[224] = 35;
            _blobMap[225] = 24;
            _blobMap[226] = 35;
            _blobMap[227] = 24;
            _blobMap[228] = 34;
            _blobMap[229] = 38;
            _blobMap[230] = 34;
            _blobMap[231] = 23;
            _blobMap[232] = 35;
            _blobMap[233] = 24;
            _blobMap[234] = 35;
            _blobMap[235] = 24;
            _blobMap[236] = 34;
            _blobMap[237] = 38;
            _blobMap[238] = 34;
            _blobMap[239] = 23;
            _blobMap[240] = 2;
            _blobMap[241] = 13;
            _blobMap[242] = 2;
            _blobMap[243] = 13;
            _blobMap[244] = 5;
            _blobMap[245] = 49;
            _blobMap[246] = 5;
            _blobMap[247] = 16;
            _blobMap[248] = 2;
            _blobMap[249] = 13;
            _blobMap[250] = 2;
            _blobMap[251] = 13;
            _blobMap[252] = 1;
            _blobMap[253] = 27;
            _blobMap[254] = 1;
            _blobMap[255] = 12;
        }

        /// <summary>
        /// Builds the 8-bit neighbour mask, using the bit layout in the comment above the direction
        /// constants, by testing each of the eight neighbours with DoesTileMatchUnsafe against this
        /// tile's config ID on the given layer.
        /// </summary>
        private byte GetConnectionsByte(Map map, int tileLocX, int tileLocY, int layer)
        {
            int numCols = map.GetNumCols();
            int numRows = map.GetNumRows();

            // Columns go through MathUtils.LoopInt with the column count, while rows are
            // bounds-checked explicitly below, so only neighbours above the first row or below the
            // last row are left unset.
            int westTileX = MathUtils.LoopInt(numCols, tileLocX - 1);
            int eastTileX = MathUtils.LoopInt(numCols, tileLocX + 1);
            int northTileY = tileLocY - 1;
            int southTileY = tileLocY + 1;

            byte north = 0;
            // The row guard short-circuits before the lookup, so an off-map row counts as not
            // connected instead of being read.
            if (northTileY >= 0 && DoesTileMatchUnsafe(map, TileData.ID, tileLocX, northTileY, layer))
            {
                north = 1;
            }
            byte northEast = 0;
            if (northTileY >= 0 && DoesTileMatchUnsafe(map, TileData.ID, eastTileX, northTileY, layer))
            {
                northEast = 1;
            }
            byte east = 0;
            // East and west use the same row as the tile, which is always in range, so they need
            // no guard.
            if (DoesTileMatchUnsafe(map, TileData.ID, eastTileX, tileLocY, layer))
            {
                east = 1;
            }
            byte southEast = 0;
            if (southTileY < numRows && DoesTileMatchUnsafe(map, TileData.ID, eastTileX, southTileY, layer))
            {
                southEast = 1;
            }
            byte south = 0;
            if (southTileY < numRows && DoesTileMatchUnsafe(map, TileData.ID, tileLocX, southTileY, layer))
            {
                south = 1;
            }
            byte southWest = 0;
            if (southTileY < numRows && DoesTileMatchUnsafe(map, TileData.ID, westTileX, southTileY, layer))
            {
                southWest = 1;
            }
            byte west = 0;
            if (DoesTileMatchUnsafe(map, TileData.ID, westTileX, tileLocY, layer))
            {
                west = 1;
            }
            byte northWest = 0;
            if (northTileY >= 0 && DoesTileMatchUnsafe(map, TileData.ID, westTileX, northTileY, layer))
            {
                northWest = 1;
            }

            // Each bit value is multiplied by its 0 or 1 flag and summed. With matches only to the
            // north and east the result is 1 + 4 = 5; with all eight it is 255, which still fits
            // the byte cast.
            return (byte)(BITWISE_NORTH * north + BITWISE_NORTH_EAST * northEast + BITWISE_EAST * east + BITWISE_SOUTH_EAST * southEast + BITWISE_SOUTH * south + BITWISE_SOUTH_WEST * southWest + BITWISE_WEST * west + BITWISE_NORTH_WEST * northWest);
        }

        /// <summary>
        /// Draws a mesh or slope tile.
        /// </summary>
        public void DrawMeshSlope(ref SpriteBatch spriteBatch, ref Texture2D texture, Map map, int tileLocX, int tileLocY, float drawX, float drawY, int layer, ref Tile[,] tiles)
        {
            // Indexed without a range check, so RotByte must be 0 to 3 when a mesh or slope tile
            // is drawn.
            float rotation = _cachedRotations[_rotByte];
            // Same lazy recompute and store-back as DrawStretch, using this tile's own layer.
            if (CalcTile)
            {
                CalcTile = false;
                ConnectionsByte = GetConnectionsByte(map, tileLocX, tileLocY, layer);
                tiles[tileLocY, tileLocX] = this;
            }

            bool north;
            bool south;
            // Flipping adds a half turn to the orientation used for neighbour selection and wraps
            // past 3, so RotByte 3 becomes 5 and then 1. The sprite itself is still rotated by the
            // unflipped RotByte.
            byte flippedRotByte = RotByte;
            if (Flipped)
            {
                flippedRotByte += 2;
                if (flippedRotByte > 3)
                {
                    flippedRotByte -= 4;
                }
            }

            // Each orientation pairs two adjacent sides rather than opposite ones: unrotated it
            // checks south and east, and each quarter turn moves both one side round, giving west
            // and south, north and west, then east and north.
            switch (flippedRotByte)
            {
                case 0: { north = ((ConnectionsByte & BITWISE_SOUTH) != 0); south = ((ConnectionsByte & BITWISE_EAST) != 0); break; }
                case 1: { north = ((ConnectionsByte & BITWISE_WEST) != 0); south = ((ConnectionsByte & BITWISE_SOUTH) != 0); break; }
                case 2: { north = ((ConnectionsByte & BITWISE_NORTH) != 0); south = ((ConnectionsByte & BITWISE_WEST) != 0); break; }
                case 3: { north = ((ConnectionsByte & BITWISE_EAST) != 0); south = ((ConnectionsByte & BITWISE_NORTH) != 0); break; }
                default: { north = (ConnectionsByte & BITWISE_SOUTH) != 0; south = (ConnectionsByte & BITWISE_EAST) != 0; break; }
            }

            Rectangle rect;
            // Same end-piece choice as DrawStretch; for example, orientation 0 with a south
            // neighbour but no east neighbour selects StretchRightSpriteBounds.
            if (north && south)
            {
                rect = TileData.StretchCenterSpriteBounds;
            }
            else if (north)
            {
                rect = TileData.StretchRightSpriteBounds;
            }
            else if (south)
            {
                rect = TileData.StretchLeftSpriteBounds;
            }
            else
            {
                rect = TileData.SpriteBounds[0];
            }

            int halfWidth = rect.Width / 2;
            int halfHeight = rect.Height / 2;
            // A flipped tile is also mirrored horizontally when drawn, on top of the rotation
            // about its centre.
            SpriteEffects effect = SpriteEffects.None;
            if (Flipped)
            {
                effect = SpriteEffects.FlipHorizontally;
            }

            spriteBatch.Draw(texture, new Vector2(drawX + halfWidth, drawY + halfHeight), new Rectangle?(rect), Color.White, rotation, new Vector2(halfWidth, halfHeight), Vector2.One, effect, 0f);
        }

        /// <summary>
        /// Gets the rectangle corresponding to a certain ore overlay.
        /// </summary>
        /// <returns>Rectangle corresponding to the overlay passed as a parameter.</returns>
        /// <param name="overlayType">Overlay type to retreive the rectangle from.</param>
        private static Rectangle GetOreBlobRect(OverlayType overlayType)
        {
            // Returns the top-left corner of an ore's blob area in the tile texture. Types without
            // a case here, such as ANTHRACITE_ORE, BONE or GOLD_ORE, return Rectangle.Empty, whose
            // X and Y are 0, so any blob offsets are then taken from the texture origin.
            if (overlayType == OverlayType.COPPER_ORE)
            {
                return Graphics._copperOreOverlayBounds;
            }
            else if (overlayType == OverlayType.IRON_ORE)
            {
                return Graphics._ironOreOverlayBounds;
            }
            else if (overlayType == OverlayType.BORNITE_ORE)
            {
                return Graphics._borniteOreOverlayBounds;
            }
            else if (overlayType == OverlayType.PLATINUM_ORE)
            {
                return Graphics._platinumOreOverlayBounds;
            }
            else if (overlayType == OverlayType.LEAD_ORE)
            {
                return Graphics._leadOreOverlayBounds;
            }
            else if (overlayType == OverlayType.TIN_ORE)
            {
                return Graphics._tinOreOverlayBounds;
            }
            else if (overlayType == OverlayType.SILVER_ORE)
            {
                return Graphics._silverOreOverlayBounds;
            }
            else if (overlayType == OverlayType.XENITE_ORE)
            {
                return Graphics._xeniteOreOverlayBounds;
            }
            else if (overlayType == OverlayType.COAL_ORE)
            {
                return Graphics._coalOreOverlayBounds;
            }
            else if (overlayType == OverlayType.BAUXITE_ORE)
            {
                return Graphics._bauxiteOreOverlayBounds;
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Draws the tile's overlay.
        /// </summary>
        public void DrawTileOverlay(ref SpriteBatch spriteBatch, ref Texture2D texture, Map map, float drawX, float drawY, int tileLocX, int tileLocY, Tile tile, ref Tile[,] tiles)
        {
            // Layer 4 makes the mask count only neighbours with the same overlay type; the result
            // is cached with the same clear-and-store-back step as the base-tile draw methods.
            if (CalcOverlay)
            {
                CalcOverlay = false;
                OverlayConnectionsByte = GetConnectionsByte(map, tileLocX, tileLocY, 4);
                tiles[tileLocY, tileLocX] = this;
            }

            // The overlay type and flip bits are read from the tile argument, while the connection
            // mask comes from this instance.
            if (tile.OverlayType != OverlayType.NULL)
            {
                SpriteEffects effectsToUse = SpriteEffects.None;
                if (tile.OverlayType.IsBlob())
                {
                    // Blob overlays reuse _blobMap with an 11-column sheet anchored at the ore's
                    // blob rectangle and return early, ignoring the flip bits. For example, mask 5
                    // gives _blobMap[5] = 37, so column 4 and row 3, and the source starts 128, 96
                    // pixels from the ore's origin.
                    int blobVal = _blobMap[OverlayConnectionsByte];
                    int blobSpriteSheetWidth = 11;
                    int blobX = blobVal % blobSpriteSheetWidth;
                    int blobY = blobVal / blobSpriteSheetWidth;
                    Rectangle oreBlobRect = GetOreBlobRect(tile.OverlayType);
                    Rectangle modifiedRect = new Rectangle(oreBlobRect.X + blobX * 32, oreBlobRect.Y + blobY * 32, 32, 32);
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(modifiedRect), Color.White);
                    return;
                }

                // Non-blob overlays use the random flip bits set by HandleOverlay, combining both
                // SpriteEffects flags when both bits are set.
                if (tile.FlipOverlayX && tile.FlipOverlayY)
                {
                    effectsToUse = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                }
                else if (tile.FlipOverlayX)
                {
                    effectsToUse = SpriteEffects.FlipHorizontally;
                }
                else if (tile.FlipOverlayY)
                {
                    effectsToUse = SpriteEffects.FlipVertically;
                }

                // Only the listed overlay types are drawn here; any other non-blob type draws
                // nothing. Draw positions are truncated to whole pixels before drawing.
                if (tile.OverlayType == OverlayType.ANTHRACITE_ORE)
                {
                    spriteBatch.Draw(texture, new Vector2((int)drawX, (int)drawY), new Rectangle?(Graphics._anthraciteOreOverlayBounds), Color.White, 0f, Vector2.Zero, 1f, effectsToUse, 0f);
                }
                else if (tile.OverlayType == OverlayType.BAUXITE_ORE)
                {
                    spriteBatch.Draw(texture, new Vector2((int)drawX, (int)drawY), new Rectangle?(Graphics._bauxiteOreOverlayBounds), Color.White, 0f, Vector2.Zero, 1f, effectsToUse, 0f);
                }
                else if (tile.OverlayType == OverlayType.COAL_ORE)
                {
                    spriteBatch.Draw(texture, new Vector2((int)drawX, (int)drawY), new Rectangle?(Graphics._coalOreOverlayBounds), Color.White, 0f, Vector2.Zero, 1f, effectsToUse, 0f);
                }
                else if (tile.OverlayType == OverlayType.BONE)
                {
                    spriteBatch.Draw(texture, new Vector2((int)drawX, (int)drawY), new Rectangle?(Graphics._boneOverlayBounds), Color.White, 0f, Vector2.Zero, 1f, effectsToUse, 0f);
                }
                else if (tile.OverlayType == OverlayType.AMBER)
                {
                    spriteBatch.Draw(texture, new Vector2((int)drawX, (int)drawY), new Rectangle?(Graphics._amberOverlayBounds), Color.White, 0f, Vector2.Zero, 1f, effectsToUse, 0f);
                }
                else if (tile.OverlayType == OverlayType.XENITE_ORE)
                {
                    spriteBatch.Draw(texture, new Vector2((int)drawX, (int)drawY), new Rectangle?(Graphics._xeniteOreOverlayBounds), Color.White, 0f, Vector2.Zero, 1f, effectsToUse, 0f);
                }
                else if (tile.OverlayType == OverlayType.BIOFUEL)
                {
                    spriteBatch.Draw(texture, new Vector2((int)drawX, (int)drawY), new Rectangle?(Graphics._biofuelOverlayBounds), Color.White, 0f, Vector2.Zero, 1f, effectsToUse, 0f);
                }
            }
        }
        
        /// <summary>
        /// Draws a blob tile.
        /// </summary>
        public void DrawBlob(ref SpriteBatch spriteBatch, ref Texture2D texture, Map map, int tileLocX, int tileLocY, float drawX, float drawY, int layer, ref Tile[,] tiles)
        {
            // Same lazy recompute and store-back as DrawStretch, caching the mask for this tile's
            // own layer.
            if (CalcTile)
            {
                CalcTile = false;
                ConnectionsByte = GetConnectionsByte(map, tileLocX, tileLocY, layer);
                tiles[tileLocY, tileLocX] = this;
            }

            // With all eight neighbours matching the mask is 255 and _blobMap[255] is 12, so blobX
            // = 1 and blobY = 1 and the source starts one cell right and one down from the sheet
            // origin. With no neighbours the mask is 0, which maps to 36, column 3 and row 3.
            int blobVal = _blobMap[ConnectionsByte];
            int blobSpriteSheetWidth = 11;
            int blobX = blobVal % blobSpriteSheetWidth;
            int blobY = blobVal / blobSpriteSheetWidth;
            // The variant's SpriteBounds supplies only the sheet origin; the cell is always 32 by
            // 32 pixels, whatever size the variant rectangle has.
            Rectangle modifiedRect = new Rectangle(SpriteBounds.X + (blobX * 32), SpriteBounds.Y + (blobY * 32), 32, 32);
            spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(modifiedRect), Color.White);
        }

        /// <summary>
        /// Draws a tile of type "ladder".
        /// </summary>
        /// <param name="spriteBatch">Sprite batch used to draw.</param>
        /// <param name="texture">Tile texture to draw from.</param>
        /// <param name="map">Map the tile is supposed to be part of.</param>
        /// <param name="tileLocX">X position of the tile on the tile map.</param>
        /// <param name="tileLocY">Y position of the tile on the tile map.</param>
        /// <param name="drawX">X position of the tile on the screen.</param>
        /// <param name="drawY">Y position of the tile on the screen.</param>
        public void DrawLadder(ref SpriteBatch spriteBatch, ref Texture2D texture, Map map, int tileLocX, int tileLocY, float drawX, float drawY)
        {
            // Flipped is read once and reused in every branch below.
            bool flipped = Flipped;

            // In the first row there is no neighbour above, so only the plain ladder sprite is
            // drawn, mirrored if flipped, and no top, rail or bottom pieces are added.
            if (tileLocY - 1 < 0) //Top of map
            {
                if (flipped)
                {
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.GetSpriteBounds(_spriteBoundsIndex)), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
                else
                {
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.GetSpriteBounds(_spriteBoundsIndex)), Color.White);
                }

                return;
            }
            // Neighbours are read with GetLoopedTileSafe; the row above is known to exist because
            // the first row already returned.
            Tile northNeighbor = map.GetLoopedTileSafe(tileLocX, tileLocY - 1);
            Tile southNeighbor = map.GetLoopedTileSafe(tileLocX, tileLocY + 1);
            Tile westNeighbor = map.GetLoopedTileSafe(tileLocX - 1, tileLocY);
            Tile eastNeighbor = map.GetLoopedTileSafe(tileLocX + 1, tileLocY);

            //Ladder Top Check
            if (northNeighbor.IsAir() || (!northNeighbor.IsLadder && northNeighbor.TileID != 999)) // is not a ladder tile
            {
                // This is the top of a ladder: the cell above is air, or is neither a ladder nor
                // ID 999. In this branch the cell's regular sprite is not drawn; a rail piece is
                // drawn one cell up and one cell left, at drawX - 32 and drawY - 32.
                bool drewLadderTop = false;
                //Will attempt to draw a semitransparent ladder with railing on top if the player is currently holding a ladder
                if (SpaceGame._playerEntity.HeldItem != null &&
                    SpaceGame._playerEntity.HeldItem.NewInventoryItemType == Entities.Items.InventoryItemType.BLOCK_ITEM &&
                    (SpaceGame._playerEntity.HeldItem as BlockItem).TileData.IsLadder)
                {
                    // While the player holds a block item whose config is a ladder, the rail is
                    // drawn at 25% opacity and LadderTopSpriteBounds fills the cell itself. The
                    // held item is read from SpaceGame._playerEntity on every draw, so the look
                    // changes as soon as the held item does.
                    drewLadderTop = true;
                    if (flipped)
                    {
                        spriteBatch.Draw(texture, new Vector2(drawX - 32, drawY - 32), new Rectangle?(TileData.LadderTopWithRailSpriteBounds), Color.White * 0.25f, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                        spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.LadderTopSpriteBounds), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                    else
                    {
                        spriteBatch.Draw(texture, new Vector2(drawX - 32, drawY - 32), new Rectangle?(TileData.LadderTopWithRailSpriteBounds), Color.White *0.25f);
                        spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.LadderTopSpriteBounds), Color.White);
                    }
                }

                // When the held-item case does not apply, only the opaque rail is drawn.
                if (!drewLadderTop)
                {
                    if (flipped)
                    {
                        spriteBatch.Draw(texture, new Vector2(drawX - 32, drawY - 32), new Rectangle?(TileData.LadderTopWithRailSpriteBounds), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                    else
                    {
                        spriteBatch.Draw(texture, new Vector2(drawX - 32, drawY - 32), new Rectangle?(TileData.LadderTopWithRailSpriteBounds), Color.White);
                    }
                }
            }
            else if (flipped)
            {
                // Middle of a flipped ladder: the regular sprite, plus a ladder-top piece when the
                // west neighbour is a non-ladder up-through tile, plus a bottom piece when the
                // cell below is air.
                spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.GetSpriteBounds(_spriteBoundsIndex)), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);

                if (!westNeighbor.IsAir() && westNeighbor.UpThrough && !westNeighbor.IsLadder)
                {
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.LadderTopSpriteBounds), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                }

                if (southNeighbor.IsAir())
                {
                    // drawY + 32 places the bottom piece one cell lower, inside the empty cell
                    // beneath the ladder.
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY + 32), new Rectangle?(TileData.LadderBottomBitSpriteBounds), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
            }
            else
            {
                // Unflipped version of the branch above; the east neighbour is checked instead of
                // the west one.
                spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.GetSpriteBounds(_spriteBoundsIndex)), Color.White);

                if (!eastNeighbor.IsAir() && eastNeighbor.UpThrough && !eastNeighbor.IsLadder)
                {
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY), new Rectangle?(TileData.LadderTopSpriteBounds), Color.White);
                }

                if (southNeighbor.IsAir())
                {
                    spriteBatch.Draw(texture, new Vector2(drawX, drawY + 32), new Rectangle?(TileData.LadderBottomBitSpriteBounds), Color.White);
                }
            }
        }

        /// <summary>
        /// Draws a tile of the 'elevator shaft' type.
        /// </summary>
        /// <param name="spriteBatch">Sprite batch used to draw.</param>
        /// <param name="texture">Tile texture to draw from.</param>
        /// <param name="map">Map the tile is supposed to be part of.</param>
        /// <param name="tileLocX">X position of the tile on the tile map.</param>
        /// <param name="tileLocY">Y position of the tile on the tile map.</param>
        /// <param name="drawX">X position of the tile on the screen.</param>
        /// <param name="drawY">Y position of the tile on the screen.</param>
        public void DrawElevatorShaft(ref SpriteBatch spriteBatch, ref Texture2D texture, Tile tile, Map map, int tileLocX, int tileLocY, float drawX, float drawY)
        {
            // The draw origin defaults to Map.TileCenterOffset, and each axis is replaced by half
            // the sprite size when centring is requested. Centring flags come from the tile
            // argument, while the flip state and sprite bounds come from this instance.
            Vector2 drawOffset = Map.TileCenterOffset;
            if (tile.CenterHorizontally)
            {
                drawOffset.X = tile.SpriteBounds.Width / 2;
            }
            if (tile.CenterVertically)
            {
                drawOffset.Y = tile.SpriteBounds.Height / 2;
            }

            bool flipped = Flipped;

            // Sprite pair for the centre and end pieces, defaulting to the chosen variant and the
            // left stretch piece.
            Rectangle centerSpriteBounds = TileData.GetSpriteBounds(_spriteBoundsIndex);
            Rectangle sideSpriteBounds = TileData.StretchLeftSpriteBounds;

            // Hover and press sprites apply only when the map is powered; the pressed pair also
            // needs the pointer over this cell and the right mouse button held in the current
            // mouse state.
            if (map.IsPowered())
            {
                if (NewHUD.IsHovering(new IntPoint(tileLocX, tileLocY)))
                {
                    centerSpriteBounds = TileData.StretchCenterHoverSpriteBounds;
                    sideSpriteBounds = TileData.StretchLeftHoverSpriteBounds;
                    if (GameInput._currentMouseState.RightButton == ButtonState.Pressed)
                    {
                        centerSpriteBounds = TileData.StretchCenterPressSpriteBounds;
                        sideSpriteBounds = TileData.StretchLeftPressSpriteBounds;
                    }
                }
            }

            // West and east are read with GetTileSafe, whereas north and south below use the
            // looped reader.
            Tile westNeighbor = map.GetTileSafe(tileLocX-1, tileLocY);
            Tile eastNeighbor = map.GetTileSafe(tileLocX + 1, tileLocY);

            // When both horizontal neighbours have ID 156, the west neighbour's stretch centre
            // sprite is drawn mirrored around the cell centre before the shaft piece itself.
            if (!westNeighbor.IsAir() && westNeighbor.TileID == 156)
            {
                if (!eastNeighbor.IsAir() && eastNeighbor.TileID == 156)
                {
                    spriteBatch.Draw(texture, new Vector2(drawX + 16, drawY + 16), new Rectangle?(westNeighbor.TileData.StretchCenterSpriteBounds), Color.White, 0f, new Vector2(16, 16), 1f, SpriteEffects.FlipHorizontally, 0f);
                }
            }
            //Top and bottom check
            if (tileLocY - 1 < 0 || tileLocY + 1 >= map.GetNumRows()) // Edge of map, act as an end
            {
                // In the first or last row the shaft is treated as continuing past the edge and
                // drawn with the centre sprite.
                if (flipped)
                {
                    // drawX + 16 and drawY + 16 are the cell centre for 32-pixel tiles, paired
                    // with the origin offset computed above.
                    spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(centerSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
                else
                {
                    spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(centerSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.None, 0f);
                }
            }
            else
            {
                // A neighbour counts as shaft when its config marks it as elevator shaft or
                // elevator floor. Shaft above and below gives the centre sprite; above only gives
                // the side sprite flipped vertically; below only gives the side sprite unflipped;
                // neither gives the centre sprite.
                Tile northNeighbor = map.GetLoopedTileSafe(tileLocX, tileLocY - 1);
                Tile southNeighbor = map.GetLoopedTileSafe(tileLocX, tileLocY + 1);
                // TileData is read only after IsAir has returned false, so air neighbours never
                // reach the config lookup.
                if (!northNeighbor.IsAir())
                {
                    if (northNeighbor.TileData.IsElevatorShaft || northNeighbor.TileData.IsElevatorFloor)
                    {
                        if (!southNeighbor.IsAir())
                        {
                            if (southNeighbor.TileData.IsElevatorShaft || southNeighbor.TileData.IsElevatorFloor)
                            {
                                if (flipped)
                                {
                                    spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(centerSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.FlipHorizontally, 0f);
                                }
                                else
                                {
                                    spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(centerSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.None, 0f);
                                }
                                return;
                            }
                        }

                        if (flipped)
                        {
                            // The added vertical flip is the only difference from the below-only
                            // case, and flipped tiles also keep their horizontal mirror.
                            spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(sideSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
                        }
                        else
                        {
                            spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(sideSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.FlipVertically, 0f);
                        }
                        return;
                    }
                }

                if (!southNeighbor.IsAir())
                {
                    if (southNeighbor.TileData.IsElevatorShaft || southNeighbor.TileData.IsElevatorFloor)
                    {
                        if (flipped)
                        {
                            spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(sideSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.FlipHorizontally, 0f);
                        }
                        else
                        {
                            spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(sideSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.None, 0f);

                        }
                        return;
                    }
                }

                // No shaft neighbour above or below, so the tile is drawn alone with the centre
                // sprite.
                if (flipped)
                {
                    spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(centerSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
                else
                {
                    spriteBatch.Draw(texture, new Vector2(drawX + Convert.ToSingle(16), drawY + Convert.ToSingle(16)), new Rectangle?(centerSpriteBounds), Color.White, 0f, drawOffset, 1f, SpriteEffects.None, 0f);
                }
            }
        }

        /// <summary>
        /// Gets or sets the covering type of the tile.
        /// </summary>
        public CoveringType CoveringType
        {
            // Stored as CoveringTypeByte; reading converts back through
            // CoveringTypeByteToCoveringType.
            get { return CoveringTypeByteToCoveringType(_coveringTypeByte); }
            set { _coveringTypeByte = (CoveringTypeByte)value.GetValue(); }
        }

        public static CoveringType CoveringTypeByteToCoveringType(CoveringTypeByte typeByte)
        {
            // Six byte values have a matching covering; any other byte, including one outside the
            // enum's named values, returns CoveringType.NULL.
            switch (typeByte)
            {
                case CoveringTypeByte.NULL:
                    return CoveringType.NULL;
                case CoveringTypeByte.ACID_NEUTRALIZER:
                    return CoveringType.ACID_NEUTRALIZER;
                case CoveringTypeByte.ANT_TUNNEL_OVERLAY:
                    return CoveringType.ANT_TUNNEL_OVERLAY;
                case CoveringTypeByte.DIRT_PLANTED:
                    return CoveringType.DIRT_PLANTED;
                case CoveringTypeByte.GRASS:
                    return CoveringType.GRASS;
                case CoveringTypeByte.LARVAL_OVERLAY:
                    return CoveringType.LARVAL_OVERLAY;
                default:
                    return CoveringType.NULL;
            }
        }

        /// <summary>
        /// Handles the type of an overlay.
        /// </summary>
        public OverlayType OverlayType
        {
            // Reading maps the stored byte back to OverlayType through
            // OverlayTypeToOverlayTypeByte; writing stores the byte form.
            get { return OverlayTypeToOverlayTypeByte(_overlayTypeByte); }
            set { _overlayTypeByte = (OverlayTypeByte)value.GetValue(); }
        }

        /// <summary>
        /// Converts an overlay type in byte form back into an overlay type.
        /// </summary>
        /// <param name="typeByte">Byte to convert.</param>
        /// <returns></returns>
        public static OverlayType OverlayTypeToOverlayTypeByte(OverlayTypeByte typeByte)
        {
            // Fifteen byte values map to an overlay; NULL and any unlisted byte reach the default
            // case and return OverlayType.NULL.
            switch (typeByte)
            {
                case OverlayTypeByte.COPPER_ORE:
                    return OverlayType.COPPER_ORE;
                case OverlayTypeByte.IRON_ORE:
                    return OverlayType.IRON_ORE;
                case OverlayTypeByte.LEAD_ORE:
                    return OverlayType.LEAD_ORE;
                case OverlayTypeByte.TIN_ORE:
                    return OverlayType.TIN_ORE;
                case OverlayTypeByte.SILVER_ORE:
                    return OverlayType.SILVER_ORE;
                case OverlayTypeByte.ANTHRACITE_ORE:
                    return OverlayType.ANTHRACITE_ORE;
                case OverlayTypeByte.BAUXITE_ORE:
                    return OverlayType.BAUXITE_ORE;
                case OverlayTypeByte.GOLD_ORE:
                    return OverlayType.GOLD_ORE;
                case OverlayTypeByte.COAL_ORE:
                    return OverlayType.COAL_ORE;
                case OverlayTypeByte.BONE:
                    return OverlayType.BONE;
                case OverlayTypeByte.AMBER:
                    return OverlayType.AMBER;
                case OverlayTypeByte.BORNITE_ORE:
                    return OverlayType.BORNITE_ORE;
                case OverlayTypeByte.XENITE_ORE:
                    return OverlayType.XENITE_ORE;
                case OverlayTypeByte.BIOFUEL:
                    return OverlayType.BIOFUEL;
                case OverlayTypeByte.PLATINUM_ORE:
                    return OverlayType.PLATINUM_ORE;
                default:
                    return OverlayType.NULL;
            }
        }

        /// <summary>
        /// Gets or sets the tile flag.
        /// </summary>
        public TileFlag TileFlag
        {
            // Stored as given; no method in this struct reads or changes the flag.
            get { return _tileFlag; }
            set { _tileFlag = value; }
        }

        /// <summary>
        /// Gets or sets the blob value.
        /// </summary>
        public byte ConnectionsByte
        {
            // Backed by _blobVal but holds the raw neighbour mask, not the _blobMap cell number;
            // the draw methods write it when recomputing.
            get { return _blobVal; }
            set { _blobVal = value; }
        }

        /// <summary>
        /// Gets or sets the overlay's blob value.
        /// </summary>
        public byte OverlayConnectionsByte
        {
            // Raw layer-4 mask written by DrawTileOverlay and looked up in _blobMap for blob
            // overlays.
            get { return _overlayBlobVal; }
            set { _overlayBlobVal = value; }
        }

        /// <summary>
        /// Gets or sets the tile health.
        /// </summary>
        public byte Health
        {
            // Starts at 4 from the constructor; this struct applies no range check to values
            // assigned later.
            get { return _health; }
            set { _health = value; }
        }

        /// <summary>
        /// Gets the tile config corresponding to the current tile.
        /// </summary>
        public TileData TileData
        {
            // Every read goes through GetTileData, so nothing about the config is cached in the
            // struct.
            get { return GetTileData(); }
        }

        /// <summary>
        /// Gets whether the tile is a background tile.
        /// </summary>
        public bool IsBackground
        {
            // False when there is no config.
            get { return TileData?.IsBackground ?? false; }
        }

        /// <summary>
        /// Gets whether the tile is up through - can stand on it, but jump/move through from below.
        /// </summary>
        public bool UpThrough
        {
            // False when there is no config; DrawLadder uses it on side neighbours to decide
            // whether to add a ladder-top piece.
            get { return TileData?.UpThrough ?? false; }
        }

        /// <summary>
        /// Gets whether the tile is walk through - can walk through, but not stand on.
        /// </summary>
        public bool WalkThrough
        {
            get { return TileData?.WalkThrough ?? false; }
        }

        /// <summary>
        /// Gets whether entities behind the tile should be drawn before the tile itself or not.
        /// </summary>
        public bool DrawBehindEntities
        {
            get { return TileData?.DrawBehindEntities ?? false; }
        }

        /// <summary>
        /// Gets whether the tile stretches or not.
        /// </summary>
        public bool Stretches
        {
            // False when there is no config.
            get { return TileData?.Stretches ?? false; }
        }

        /// <summary>
        /// Gets whether the tile stretches vertically or not.
        /// </summary>
        public bool StretchesVertical
        {
            get { return TileData?.StretchesVertical ?? false; }
        }

        /// <summary>
        /// Gets the tile ID the tile meshes with.
        /// </summary>
        public int MeshesWithTileID
        {
            // 0 when there is no config, which DoesTileMatchUnsafe would then compare against
            // neighbour IDs.
            get { return TileData?.MeshesWithTileID ?? 0; }
        }

        /// <summary>
        /// Gets whether the tile is a blob tile or not.
        /// </summary>
        public bool IsBlob
        {
            // False when there is no config.
            get { return TileData?.IsBlob ?? false; }
        }

        /// <summary>
        /// Gets whether the player can pick up the tile/kit tile makes or not.
        /// </summary>
        public bool CanPickUp
        {
            get { return TileData?.CanPickUp ?? false; }
        }

        /// <summary>
        /// Gets whether the tile should be centered horizontally when drawn.
        /// </summary>
        public bool CenterHorizontally
        {
            // Read on the tile argument by DrawElevatorShaft to replace the horizontal draw origin
            // with half the sprite width.
            get { return TileData?.CenterHorizontally ?? false; }
        }

        /// <summary>
        /// Gets whether the tile should be centered vertically when drawn.
        /// </summary>
        public bool CenterVertically
        {
            get { return TileData?.CenterVertically ?? false; }
        }

        /// <summary>
        /// Gets the tile ID of the corresponding natural slope tiles.
        /// </summary>
        public int NaturalSlopeTileID
        {
            // -1 when there is no config, like SlopeMatchingTileID.
            get { return TileData == null ? -1 : TileData.NaturalSlopeTileID; }
        }

        /// <summary>
        /// Determines whether or not the game considers this tile air.
        /// </summary>
        public bool IsAir()
        {
            // Air is decided by ID alone, without a config lookup, which is why the neighbour
            // checks call it before reading TileData.
            return TileDataID == 0;
        }
    }
}
