/*
 * Holds the settings for one bush trunk: its sprite, the horizontal span of its base, its limb
 * tips, ranges of leaf cluster counts, tip deviation and direct fruit settings. Every member is a
 * plain field behind a get/set property with no checks or logic, so the code that fills and reads
 * an instance decides what the values mean.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;

namespace SignsOfLife.XML
{
    class BushTrunkData
    {
        private int _id;
        private string _imageName;
        /// <summary>
        /// Nothing here loads the texture or links it to ImageName; both stay as set until
        /// assigned.
        /// </summary>
        private Texture2D _spriteSheet;
        /// <summary>
        /// Rectangle is a struct, so the getter hands back a copy and changing its fields does not
        /// change the stored bounds.
        /// </summary>
        private Rectangle _spriteBounds;
        /// <summary>
        /// Nothing here keeps BaseStartX at or below BaseEndX.
        /// </summary>
        private int _baseStartX;
        private int _baseEndX;

        // Optional limb tips (non-fruit related)
        private List<IntPoint> _optionalLimbTips;

        // Required limb tips to create foliage
        private List<IntPoint> _requiredLimbTips;

        // Maintained lists for defined direct fruit config
        private List<Vector2> _directFruitPositions;
        /// <summary>
        /// Nothing here ties the three fruit lists together or keeps them the same length, so any
        /// pairing by index is up to the code that fills and reads them.
        /// </summary>
        private List<InventoryItemType> _directFruitTypes;
        private List<Vector2> _directFruitTimes;

        /// <summary>
        /// The setters do not check that a minimum stays at or below its maximum, and negative
        /// counts are accepted.
        /// </summary>
        private int _minOptionalLeafClusters;
        private int _maxOptionalLeafClusters;
        private int _minRequiredLeafClusters;
        private int _maxRequiredLeafClusters;
        private float _tipDeviationX;
        private float _tipDeviationY;

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string ImageName
        {
            get { return _imageName; }
            set { _imageName = value; }
        }

        public Texture2D SpriteSheet
        {
            get { return _spriteSheet; }
            set { _spriteSheet = value; }
        }

        public Rectangle SpriteBounds
        {
            get { return _spriteBounds; }
            set { _spriteBounds = value; }
        }

        public int BaseStartX
        {
            get { return _baseStartX;}
            set { _baseStartX = value; }
        }

        public int BaseEndX
        {
            get { return _baseEndX; }
            set { _baseEndX = value; }
        }

        public int MinOptionalLeafClusters
        {
            get { return _minOptionalLeafClusters; }
            set { _minOptionalLeafClusters = value; }
        }

        public int MaxOptionalLeafClusters
        {
            get { return _maxOptionalLeafClusters; }
            set { _maxOptionalLeafClusters = value; }
        }

        public int MinRequiredLeafClusters
        {
            get { return _minRequiredLeafClusters; }
            set { _minRequiredLeafClusters = value; }
        }

        public int MaxRequiredLeafClusters
        {
            get { return _maxRequiredLeafClusters; }
            set { _maxRequiredLeafClusters = value; }
        }

        /// <summary>
        /// Like the other list fields, this stays null until a list is assigned, so readers must
        /// handle null.
        /// </summary>
        public List<IntPoint> OptionalLimbTips
        {
            get { return _optionalLimbTips; }
            set { _optionalLimbTips = value; }
        }

        public List<IntPoint> RequiredLimbTips
        {
            get { return _requiredLimbTips; }
            set { _requiredLimbTips = value; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so callers that add or remove items change
        /// this instance's data.
        /// </summary>
        public List<Vector2> DirectFruitPositions
        {
            get { return _directFruitPositions; }
            set { _directFruitPositions = value; }
        }

        public List<InventoryItemType> DirectFruitTypes
        {
            get { return _directFruitTypes; }
            set { _directFruitTypes = value; }
        }

        public List<Vector2> DirectFruitTimes
        {
            get { return _directFruitTimes; }
            set { _directFruitTimes = value; }
        }

        /// <summary>
        /// Both deviations default to 0 until set.
        /// </summary>
        public float TipDeviationX
        {
            get { return _tipDeviationX; }
            set { _tipDeviationX = value; }
        }

        public float TipDeviationY
        {
            get { return _tipDeviationY; }
            set { _tipDeviationY = value; }
        }
    }
}
