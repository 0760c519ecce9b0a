/*
 * Describes one kind of tile: ID, sprite rectangles, fringe, stretch and ladder rectangles,
 * movement and drawing flags, drops and texture paths, mostly as plain read/write properties.
 * Setting ID, from a constructor or directly, reruns UpdateIsDummy so IsDummy follows the ID.
 * Shared static instances with fixed IDs 993 to 999 are built once when the class is first used.
 * Three helpers read SpriteBounds by index or at random. Nothing validates values, so ranges and
 * array contents depend on whoever fills the object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;

namespace SignsOfLife.XML
{
    class TileData
    {
        private int _id;
        private string _name;
        private string _category;
        private int _fringePriority;
        /// <summary>
        /// Stays null after the parameterless constructor until SpriteBounds is set; the sprite
        /// helpers at the end index it directly and fail on null.
        /// </summary>
        private Rectangle[] _spriteBounds;
        /// <summary>
        /// Public field with no property wrapper; it is null unless assigned.
        /// </summary>
        public Rectangle[] FringeCenterSpriteBounds;
        private bool _hasFringe;

        private string _itemTextureName;
        private int _dropId;
        private int _dropItemLocalPosCenterX;
        private int _dropItemLocalPosCenterY;

        private Rectangle _centerFringeBounds;
        private Rectangle _edgeFringeBounds;
        private Rectangle _singleFringeBounds;
        private bool _hasCornerFringe;
        private Rectangle _cornerFringeBounds;

        private bool _canFlip;
        private bool _canRotate;
        private bool _isSlope;
        private bool _isBlob;
        private bool _isBackground;
        private bool _isLadder;
        private bool _upThrough;
        private bool _walkThrough;
        private bool _drawBehindEntities;
        private bool _canPickUp;
        private bool _overrideFlip;
        private bool _stretches;
        private bool _backgroundBreakable;

        private Rectangle _stretchLeftSpriteBounds;
        private Rectangle _stretchRightSpriteBounds;
        private Rectangle _stretchCenterSpriteBounds;
        private Rectangle _ladderTopSpriteBounds;
        private Rectangle _ladderTopWithRailSpriteBounds;
        private Rectangle _ladderBottomBitSpriteBounds;
        private Rectangle _stretchLeftHoverSpriteBounds;
        private Rectangle _stretchLeftPressSpriteBounds;
        private Rectangle _stretchCenterHoverSpriteBounds;
        private Rectangle _stretchCenterPressSpriteBounds;

        public bool DrawShadedCorners;

        private bool _isDummy;

        /// <summary>
        /// None of the constructors touch these public fields or DrawShadedCorners above, so they
        /// keep false and 0 unless assigned.
        /// </summary>
        public bool CenterHorizontally;
        public bool IsElevatorShaft;
        public bool IsElevatorFloor;
        public bool StretchesVertical;
        public bool CenterVertically;
        public int MeshesWithTileID;

        /// <summary>
        /// Static initializers run in declaration order, so this path and the map path below are
        /// set before the dummy instances further down are built, and each dummy copies them. If
        /// the dummy fields moved above these lines, the dummies would get null paths.
        /// </summary>
        private static string _compiledTexturePath = "SpriteSheets/InventorySpriteSheet";
        /// <summary>
        /// Each instance starts with the shared default path, and TexturePath can override it per
        /// tile without touching the static.
        /// </summary>
        private string _texturePath = _compiledTexturePath;

        /// <summary>
        /// This field is public, static and not readonly. Reassigning it affects only instances
        /// created afterwards, because each instance copies it at construction.
        /// </summary>
        public static string _compiledTextureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private string _textureMapPath = _compiledTextureMapPath;

        /// <summary>
        /// Starts as an empty per-instance list, so Drops is non-null unless a caller sets it to
        /// null.
        /// </summary>
        private List<TileDrop> _drops = new List<TileDrop>();

        /// <summary>
        /// Every constructor keeps this default except the long one, which overwrites it; the
        /// block-light and ladder dummies pass 1.
        /// </summary>
        private int _density = 1000;

        /// <summary>
        /// These three IDs default to -1, while MeshesWithTileID defaults to 0.
        /// </summary>
        public int SlopeMatchingTileID = -1;
        public int NaturalSlopeTileID = -1;
        public int RemapTileID = -1;

        #region Dummy Tiles

        /// <summary>
        /// The shared instances are built once, and every caller gets the same object. Their
        /// properties are settable, so changing one, for example DummyTileData.Density, changes it
        /// for all users. This one has ID 999, fringe priority 0, one empty rectangle, no fringe
        /// and no slope.
        /// </summary>
        private static readonly TileData _dummyTileData = new TileData(999, 0, new Rectangle[] { Rectangle.Empty }, false, false);

        /// <summary>
        /// Same as above, but with ID 998 and UpThrough true.
        /// </summary>
        private static readonly TileData _dummyPlatformTileData =
            new TileData(998, 0, new Rectangle[] { Rectangle.Empty }, false, false, true);

        /// <summary>
        /// The two slope dummies pass identical arguments (IsSlope true, UpThrough false) and
        /// differ only in ID: 997 here, 996 below.
        /// </summary>
        private static readonly TileData _dummyPlatformSlopeLeftToRightTileData =
            new TileData(997, 0, new Rectangle[] { Rectangle.Empty }, false, true, false);

        private static readonly TileData _dummyPlatformSlopeRightToLeftTileData =
            new TileData(996, 0, new Rectangle[] { Rectangle.Empty }, false, true, false);

        /// <summary>
        /// Fringe priority is int.MaxValue instead of 0; otherwise like DummyTileData, with ID 995.
        /// </summary>
        private static readonly TileData _dummyTileDataNoFringe = new TileData(995, int.MaxValue, new Rectangle[] { Rectangle.Empty }, false, false);
        
        /// <summary>
        /// Uses the long constructor with density 1 instead of 1000, and with all three optional
        /// flags false.
        /// </summary>
        private static readonly TileData _dummyTileDataBlockLight = new TileData(994, 0, new Rectangle[] {Rectangle.Empty}, false, false, false, 1, false, false, false);

        /// <summary>
        /// ID 993, with UpThrough, IsLadder, WalkThrough and OverrideFlip all true and density 1.
        /// </summary>
        private static readonly TileData _dummyTileLadder = new TileData(993, 0, new Rectangle[] { Rectangle.Empty }, false, false, true, 1, true, true, true);

        public static TileData DummyPlatformSlopeRightToLeftTileData
        {
            get { return _dummyPlatformSlopeRightToLeftTileData; }
        }

        public static TileData DummyPlatformSlopeLeftToRightTileData
        {
            get { return _dummyPlatformSlopeLeftToRightTileData; }
        }

        public static TileData DummyPlatformTileData
        {
            get { return _dummyPlatformTileData; }
        }

        public static TileData DummyTileData
        {
            get { return _dummyTileData; }
        }

        public static TileData DummyTileDataNoFringe
        {
            get { return _dummyTileDataNoFringe; }
        }

        public static TileData DummyTileDataBlockLight
        {
            get { return _dummyTileDataBlockLight; }
        }

        public static TileData DummyTileDataLadder
        {
            get { return _dummyTileLadder; }
        }

        #endregion

        /// <summary>
        /// Leaves ID 0, IsDummy false, SpriteBounds null and density 1000; properties are filled in
        /// afterwards.
        /// </summary>
        public TileData()
        {
        }

        /// <summary>
        /// Assigns through the ID property rather than _id, so IsDummy is computed. UpThrough stays
        /// false and density stays 1000.
        /// </summary>
        public TileData(int id, int fringePriority, Rectangle[] spriteBounds, bool hasFringe, bool isSlope)
        {
            ID = id;
            _fringePriority = fringePriority;
            _spriteBounds = spriteBounds;
            _hasFringe = hasFringe;
            _isSlope = isSlope;
        }

        /// <summary>
        /// Same as the five-argument form plus UpThrough; density still stays 1000.
        /// </summary>
        public TileData(int id, int fringePriority, Rectangle[] spriteBounds, bool hasFringe, bool isSlope, bool upThrough)
        {
            ID = id;
            _fringePriority = fringePriority;
            _spriteBounds = spriteBounds;
            _hasFringe = hasFringe;
            _isSlope = isSlope;
            _upThrough = upThrough;
        }

        /// <summary>
        /// The only constructor that sets density, ladder, walk-through and override-flip; the last
        /// three are optional and default to false.
        /// </summary>
        public TileData(int id, int fringePriority, Rectangle[] spriteBounds, bool hasFringe, bool isSlope, bool upThrough, int density, bool isLadder = false, bool walkThrough = false, bool overrideFlip = false)
        {
            ID = id;
            _fringePriority = fringePriority;
            _spriteBounds = spriteBounds;
            _hasFringe = hasFringe;
            _isSlope = isSlope;
            _upThrough = upThrough;
            _density = density;

            _isLadder = isLadder;
            _walkThrough = walkThrough;
            _overrideFlip = overrideFlip;
        }

        /// <summary>
        /// Only IDs 996 to 999 count as dummies. The shared instances with IDs 993, 994 and 995
        /// therefore report IsDummy false, and any loaded tile that uses 996 to 999 reports true.
        /// </summary>
        private void UpdateIsDummy()
        {
            switch (_id)
            {
                case 996:
                case 997:
                case 998:
                case 999:
                    IsDummy = true;
                    break;
                default:
                    IsDummy = false;
                    break;
            }
        }
        
        #region Properties

        /// <summary>
        /// This setter is the only place that updates IsDummy, so code in this class that assigns
        /// _id directly leaves IsDummy unchanged.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set
            {
                _id = value;
                UpdateIsDummy();
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// Callers can only read this; it is derived from ID by UpdateIsDummy.
        /// </summary>
        public bool IsDummy
        {
            get { return _isDummy; }
            private set { _isDummy = value; }
        }

        public int FringePriority
        {
            get { return _fringePriority; }
            set { _fringePriority = value; }
        }

        public string ItemTextureName
        {
            get { return _itemTextureName; }
            set { _itemTextureName = value; }
        }

        public int DropId
        {
            get { return _dropId; }
            set { _dropId = value; }
        }

        public int DropItemLocalPosCenterX
        {
            get { return _dropItemLocalPosCenterX; }
            set { _dropItemLocalPosCenterX = value; }
        }

        public int DropItemLocalPosCenterY
        {
            get { return _dropItemLocalPosCenterY; }
            set { _dropItemLocalPosCenterY = value; }
        }

        /// <summary>
        /// Returns and stores the array reference itself, so a caller that edits elements changes
        /// this tile's sprites.
        /// </summary>
        public Rectangle[] SpriteBounds
        {
            get { return _spriteBounds; }
            set { _spriteBounds = value; }
        }

        public Rectangle CenterFringeBounds
        {
            get { return _centerFringeBounds; }
            set { _centerFringeBounds = value; }
        }

        public Rectangle EdgeFringeBounds
        {
            get { return _edgeFringeBounds; }
            set { _edgeFringeBounds = value; }
        }

        public Rectangle SingleFringeBounds
        {
            get { return _singleFringeBounds; }
            set { _singleFringeBounds = value; }
        }

        public bool HasFringe
        {
            get { return _hasFringe; }
            set { _hasFringe = value; }
        }

        public bool HasCornerFringe
        {
            get { return _hasCornerFringe; }
            set { _hasCornerFringe = value; }
        }

        public Rectangle CornerFringeBounds
        {
            get { return _cornerFringeBounds; }
            set { _cornerFringeBounds = value; }
        }

        public string TexturePath
        {
            get { return _texturePath; }
            set { _texturePath = value; }
        }

        public string TextureMapPath
        {
            get { return _textureMapPath; }
            set { _textureMapPath = value; }
        }

        public bool CanFlip
        {
            get { return _canFlip; }
            set { _canFlip = value; }
        }

        public bool Stretches
        {
            get { return _stretches; }
            set { _stretches = value; }
        }

        public Rectangle StretchLeftSpriteBounds
        {
            get { return _stretchLeftSpriteBounds; }
            set { _stretchLeftSpriteBounds = value; }
        }

        public Rectangle StretchRightSpriteBounds
        {
            get { return _stretchRightSpriteBounds; }
            set { _stretchRightSpriteBounds = value; }
        }

        public Rectangle StretchCenterSpriteBounds
        {
            get { return _stretchCenterSpriteBounds; }
            set { _stretchCenterSpriteBounds = value; }
        }

        public Rectangle StretchLeftHoverSpriteBounds
        {
            get { return _stretchLeftHoverSpriteBounds; }
            set { _stretchLeftHoverSpriteBounds = value; }
        }

        public Rectangle StretchLeftPressSpriteBounds
        {
            get { return _stretchLeftPressSpriteBounds; }
            set { _stretchLeftPressSpriteBounds = value; }
        }

        public Rectangle StretchCenterHoverSpriteBounds
        {
            get { return _stretchCenterHoverSpriteBounds; }
            set { _stretchCenterHoverSpriteBounds = value; }
        }

        public Rectangle StretchCenterPressSpriteBounds
        {
            get { return _stretchCenterPressSpriteBounds; }
            set { _stretchCenterPressSpriteBounds = value; }
        }

        public Rectangle LadderTopSpriteBounds
        {
            get { return _ladderTopSpriteBounds; }
            set { _ladderTopSpriteBounds = value; }
        }

        public Rectangle LadderTopWithRailSpriteBounds
        {
            get { return _ladderTopWithRailSpriteBounds; }
            set { _ladderTopWithRailSpriteBounds = value; }
        }

        public Rectangle LadderBottomBitSpriteBounds
        {
            get { return _ladderBottomBitSpriteBounds; }
            set { _ladderBottomBitSpriteBounds = value; }
        }

        public bool IsSlope
        {
            get { return _isSlope; }
            set { _isSlope = value; }
        }

        public bool IsBlob
        {
            get { return _isBlob; }
            set { _isBlob = value; }
        }

        public bool IsLadder
        {
            get { return _isLadder; }
            set { _isLadder = value; }
        }

        public bool CanRotate
        {
            get { return _canRotate; }
            set { _canRotate = value; }
        }

        public int Density
        {
            get { return _density; }
            set { _density = value; }
        }

        public bool IsBackground
        {
            get { return _isBackground; }
            set { _isBackground = value; }
        }

        public bool UpThrough
        {
            get { return _upThrough; }
            set { _upThrough = value; }
        }

        public bool WalkThrough
        {
            get { return _walkThrough; }
            set { _walkThrough = value; }
        }

        public bool DrawBehindEntities
        {
            get { return _drawBehindEntities; }
            set { _drawBehindEntities = value; }
        }

        public bool CanPickUp
        {
            get { return _canPickUp; }
            set { _canPickUp = value; }
        }

        public bool OverrideFlip
        {
            get { return _overrideFlip; }
            set { _overrideFlip = value; }
        }

        public bool BackgroundBreakable
        {
            get { return _backgroundBreakable; }
            set { _backgroundBreakable = value; }
        }

        /// <summary>
        /// spriteIndex is a byte, so the index runs from 0 to 255; an index at or past the array
        /// length throws IndexOutOfRangeException.
        /// </summary>
        public Rectangle GetSpriteBounds(byte spriteIndex)
        {
            return _spriteBounds[spriteIndex];
        }

        /// <summary>
        /// Takes whatever MathUtils.random.Next returns for the array length and uses it directly
        /// as the index. The draw is independent of GetRandomSpriteIndex, so calling both does not
        /// give a matching pair.
        /// </summary>
        public Rectangle GetRandomSpriteBound()
        {
            return _spriteBounds[MathUtils.random.Next(_spriteBounds.Length)];
        }

        /// <summary>
        /// Returning the index lets a caller keep a byte and get the same rectangle back later
        /// through GetSpriteBounds. The cast keeps only the low 8 bits, so with more than 256
        /// entries an index of 260 becomes 4.
        /// </summary>
        public byte GetRandomSpriteIndex()
        {
            return (byte) MathUtils.random.Next(_spriteBounds.Length);
        }

        /// <summary>
        /// The getter hands out the live list, so adding to it changes this tile's drops; the
        /// setter replaces the reference.
        /// </summary>
        public List<TileDrop> Drops
        {
            get { return _drops; }
            set { _drops = value; }
        }

        #endregion
    }
}
