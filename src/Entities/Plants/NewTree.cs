/*
 * Builds a tree from sprites in the bush sheet, grows it over time, and saves and loads its state
 * as XML attributes. Generate stacks a base, trunk pieces and a canopy upward from one ground
 * point. Update turns elapsed time into growth, then into pending fruit and sap counts. GrowFruit
 * and FeedTaps spend those counts on items in the chunk under the tree, and Draw shows only as
 * much trunk as the growth so far allows. Time is measured both per frame and by wall-clock ticks,
 * and the ticks are saved, so time away from the chunk or between sessions still counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Background;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Placeables.RiggedPlaceables;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Plants
{
    /// <summary>
    /// A tree built from stacked segments of the bush sheet: a base, trunk pieces and a canopy.
    /// It grows to its full height over its grow time; fruit trees hang fruit in the canopy and
    /// every tree gives sap to taps driven into it.
    /// </summary>
    class NewTree
    {
        private const string SPRITE_SHEET_PATH = "SpriteSheets/Biomes/bushSpriteSheet";
        private const string SPRITE_SHEET_MAP_PATH = "SpriteSheets/Biomes/bushSpriteSheetMap";
        /// <summary>
        /// Fruit cap per tree: GrowFruit counts living items tagged with this tree's ID and adds
        /// none once four exist.
        /// </summary>
        private const int MAX_FRUITS = 4;

        /// <summary>
        /// One drawn piece of a tree.
        /// </summary>
        public class TreeSegment
        {
            public TreeSegmentType Type;
            public Vector2 Position;
            public Rectangle SpriteBounds;

            /// <summary>
            /// Position is the segment's top-left corner, so this adds half the sprite size: a
            /// 32x64 piece at (100, 200) has its center at (116, 232).
            /// </summary>
            public Vector2 Center
            {
                get { return Position + new Vector2(SpriteBounds.Width / 2f, SpriteBounds.Height / 2f); }
            }
        }

        public static Dictionary<int, NewTree> _treeByIDDict = new Dictionary<int, NewTree>();

        public TreeSegment _trunkBase;
        /// <summary>
        /// Fruits earned by Update but not yet hung; GrowFruit spends one per call.
        /// </summary>
        public int _freeFruits;
        /// <summary>
        /// Wall-clock ticks at the last Update; zero until the first one, which then counts only
        /// frame time.
        /// </summary>
        public long _lastUpdateTicks;

        private TreeSpecies _treeSpecies;
        private TreeData _treeData;
        private TreeSize _treeSize;
        private Vector2 _baseCenter;
        private Texture2D _texture;
        private List<TreeSegment> _trunkSegments = new List<TreeSegment>();
        private TreeSegment _canopy;
        private float _growTimeMS;
        private float _growTimeRemainingMS;
        private float _fruitTimeMS;
        private float _fruitTimeRemainingMS;
        private float _sapTimeMS;
        private float _sapTimeRemainingMS;
        /// <summary>
        /// Sap units earned but not yet handed to a tap; FeedTaps passes them on and takes back
        /// what the tap leaves.
        /// </summary>
        private int _freeSaps;

        public NewTree(TreeSpecies treeSpecies, TreeData treeData)
        {
            _treeSpecies = treeSpecies;
            _treeData = treeData;
            _texture = ContentHandler.GetTexture(SPRITE_SHEET_PATH);
            // Stays -1 until a caller or ReadXMLAttributes assigns one; fruit is matched to its
            // tree through this value.
            ID = -1;
        }

        public int ID { get; set; }

        public Map Map { get; set; }

        public bool IsDead { get; set; }

        public TreeAge Age
        {
            // Any growth time left makes the tree young, which hides the canopy in Draw and stops
            // fruit and sap in Update.
            get { return _growTimeRemainingMS > 0 ? TreeAge.YOUNG : TreeAge.FULLY_GROWN; }
        }

        public void SetGrowTimeSeconds(int minSeconds, int maxSeconds)
        {
            // Also resets the remaining time, so calling this again restarts growth from zero.
            _growTimeMS = RandomMS(minSeconds, maxSeconds);
            _growTimeRemainingMS = _growTimeMS;
        }

        public void SetGrowFruitTimeSeconds(int minSeconds, int maxSeconds)
        {
            _fruitTimeMS = RandomMS(minSeconds, maxSeconds);
            _fruitTimeRemainingMS = _fruitTimeMS;
        }

        public void SetGrowSapTimeSeconds(int minSeconds, int maxSeconds)
        {
            _sapTimeMS = RandomMS(minSeconds, maxSeconds);
            _sapTimeRemainingMS = _sapTimeMS;
        }

        private static float RandomMS(int minSeconds, int maxSeconds)
        {
            // The upper bound of Random.Next is exclusive, hence the +1: (10, 20) gives a whole
            // number of seconds from 10 to 20, so 10000 to 20000 ms. If max is below min, Math.Max
            // makes the result exactly min seconds.
            return MathUtils.random.Next(minSeconds, Math.Max(minSeconds, maxSeconds) + 1) * 1000f;
        }

        private string SpeciesName
        {
            // Lower-case enum name used in sprite names, so RUBBER gives "tree_rubber_trunk".
            get { return _treeSpecies.ToString().ToLower(); }
        }

        /// <summary>
        /// Lays out the segments standing on baseCenter: more trunk pieces for bigger trees, and
        /// the wide base for large ones.
        /// </summary>
        public void Generate(Map map, Vector2 baseCenter, TreeSize treeSize)
        {
            Map = map;
            _baseCenter = baseCenter;
            _treeSize = treeSize;
            // Clearing makes Generate safe to call again, as ReadXMLAttributes does, without
            // stacking old trunk pieces.
            _trunkSegments.Clear();

            bool large = treeSize >= TreeSize.LARGE;
            _trunkBase = MakeSegment(large ? TreeSegmentType.LARGEBASE : TreeSegmentType.BASE, "tree_" + SpeciesName + (large ? "_largebase" : "_base"));
            // The base is centered on baseCenter.X with its bottom edge resting on baseCenter.Y.
            _trunkBase.Position = new Vector2(baseCenter.X - _trunkBase.SpriteBounds.Width / 2f, baseCenter.Y - _trunkBase.SpriteBounds.Height);

            float top = _trunkBase.Position.Y;
            // Two more trunk pieces than the size's integer value: a size whose value is 1 gets
            // three pieces above the base.
            int trunkCount = (int)treeSize + 2;
            for (int i = 0; i < trunkCount; i++)
            {
                TreeSegment trunk = MakeSegment(TreeSegmentType.TRUNK, "tree_" + SpeciesName + "_trunk");
                // Each piece sits with its bottom edge on the top of the one below; top then moves
                // up to this piece's top.
                trunk.Position = new Vector2(baseCenter.X - trunk.SpriteBounds.Width / 2f, top - trunk.SpriteBounds.Height);
                top = trunk.Position.Y;
                _trunkSegments.Add(trunk);
            }

            _canopy = MakeSegment(TreeSegmentType.TIP, "tree_" + SpeciesName + "_canopy");
            // Raised by only three quarters of its height, so the lower quarter of the canopy
            // overlaps the topmost trunk piece.
            _canopy.Position = new Vector2(baseCenter.X - _canopy.SpriteBounds.Width / 2f, top - _canopy.SpriteBounds.Height * 0.75f);
        }

        private TreeSegment MakeSegment(TreeSegmentType type, string spriteName)
        {
            TreeSegment segment = new TreeSegment();
            segment.Type = type;
            segment.SpriteBounds = ContentHandler.GetCompiledRectangle(SPRITE_SHEET_MAP_PATH, spriteName);
            return segment;
        }

        /// <summary>
        /// How many trunk pieces show while the tree is still growing.
        /// </summary>
        private int GetGrownTrunkCount()
        {
            // No grow time set, or growth finished, shows every trunk piece.
            if (_growTimeMS <= 0 || _growTimeRemainingMS <= 0)
            {
                return _trunkSegments.Count;
            }
            float grownPercent = 1f - _growTimeRemainingMS / _growTimeMS;
            // Rounds up and never goes below one piece. With 4 pieces and a grow time of 60000 ms,
            // 45000 ms left gives 0.25, so 1 piece; 40000 ms left gives about 0.33, so ceil(1.33)
            // = 2 pieces.
            return Math.Max(1, (int)Math.Ceiling(_trunkSegments.Count * grownPercent));
        }

        private InventoryItemType GetFruitType()
        {
            // Only this species bears fruit; NULL makes Update skip the fruit timer entirely.
            return _treeSpecies == TreeSpecies.EARTHFRUIT ? InventoryItemType.FRUIT_APPLE : InventoryItemType.NULL;
        }

        public void Update(GameTime gameTime)
        {
            // Growth runs only where the world is simulated locally, and only once Generate has
            // placed the segments.
            if (NetworkUtils.IsConnectedToRemoteServer || Map == null || _trunkBase == null)
            {
                return;
            }
            float elapsedMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Time spent away from the chunk counts as growth.
            long nowTicks = DateTime.Now.Ticks;
            if (_lastUpdateTicks > 0 && nowTicks > _lastUpdateTicks)
            {
                // Takes whichever is larger, the frame time or the wall-clock gap since the last
                // Update. The tick gap is divided as a long, so fractions of a millisecond are
                // dropped.
                elapsedMS = Math.Max(elapsedMS, (float)((nowTicks - _lastUpdateTicks) / TimeSpan.TicksPerMillisecond));
            }
            _lastUpdateTicks = nowTicks;

            if (_growTimeRemainingMS > 0)
            {
                _growTimeRemainingMS -= elapsedMS;
                // While young the tree only grows, so fruit and sap timers do not run until growth
                // ends.
                return;
            }
            if (_fruitTimeMS > 0 && GetFruitType() != InventoryItemType.NULL)
            {
                _fruitTimeRemainingMS -= elapsedMS;
                // Catches up on several periods at once. With a 30000 ms period, 5000 ms left and
                // 70000 ms elapsed, the loop adds 30000 three times, ending at 25000 with three
                // more free fruits. The enclosing check on _fruitTimeMS > 0 keeps this loop
                // finite.
                while (_fruitTimeRemainingMS <= 0)
                {
                    _fruitTimeRemainingMS += _fruitTimeMS;
                    _freeFruits++;
                }
                if (_freeFruits > 0)
                {
                    GrowFruit();
                }
            }
            if (_sapTimeMS > 0)
            {
                _sapTimeRemainingMS -= elapsedMS;
                // Same catch-up as the fruit timer, counting sap units instead.
                while (_sapTimeRemainingMS <= 0)
                {
                    _sapTimeRemainingMS += _sapTimeMS;
                    _freeSaps++;
                }
                if (_freeSaps > 0)
                {
                    FeedTaps();
                }
            }
        }

        private void GrowFruit()
        {
            Chunk chunk = Map.GetChunkAtPoint(_baseCenter);
            if (chunk == null)
            {
                return;
            }
            // Fruit already on this tree is counted from the chunk's nearby items, by tree ID and
            // not yet dead.
            int fruitCount = 0;
            foreach (InventoryItem item in chunk.NearbyItems)
            {
                if (item.AttachedTreeID == ID && !item.IsDead)
                {
                    fruitCount++;
                }
            }
            if (fruitCount >= MAX_FRUITS)
            {
                // At the cap, pending fruit is dropped instead of saved, so picking fruit later
                // does not release a backlog all at once.
                _freeFruits = 0;
                return;
            }
            InventoryItem fruit = InventoryItemHandler.GetNewItemByItemType(GetFruitType());
            if (fruit == null)
            {
                return;
            }
            // Only one fruit is hung per call; any others wait for later Updates.
            _freeFruits--;
            // X is random across the canopy width minus the fruit width, so the fruit stays inside
            // the canopy; Math.Max keeps the Random.Next argument at least 1 when the fruit is
            // wider than the canopy.
            fruit.X = _canopy.Position.X + MathUtils.random.Next(Math.Max(1, _canopy.SpriteBounds.Width - fruit.Width));
            // Y falls in the lower half of the canopy sprite.
            fruit.Y = _canopy.Position.Y + _canopy.SpriteBounds.Height / 2 + MathUtils.random.Next(Math.Max(1, _canopy.SpriteBounds.Height / 2 - fruit.Height));
            fruit.AttachedTreeID = ID;
            // Tagged with this tree's ID so the cap count finds it, and floating so it hangs in
            // place.
            fruit.Floating = true;
            Map.ServerOnlyAddItem(fruit);
        }

        /// <summary>
        /// Sap goes to a tap driven into the trunk whose cup is free.
        /// </summary>
        private void FeedTaps()
        {
            Chunk chunk = Map.GetChunkAtPoint(_baseCenter);
            if (chunk == null)
            {
                return;
            }
            foreach (InventoryItem item in chunk.NearbyItems)
            {
                TreeTap treeTap = item as TreeTap;
                // Only trunk pieces count; a tap on the base or canopy is never fed. FeedTaps runs
                // only after growth ends, so every trunk piece is already shown.
                if (treeTap != null && IsOnTrunk(treeTap.CurGlobalCenter))
                {
                    // The tap works on the tree's count directly and hands back what is left.
                    // Rubber trees drip rubber and every other species drips sap.
                    treeTap._freeSaps = _freeSaps;
                    if (treeTap.CanDrip())
                    {
                        if (_treeSpecies == TreeSpecies.RUBBER)
                        {
                            treeTap.DripRubber();
                        }
                        else
                        {
                            treeTap.DripSap();
                        }
                        _freeSaps = treeTap._freeSaps;
                    }
                    // Stops at the first tap on the trunk whether or not it could drip, so at most
                    // one tap is fed per call.
                    return;
                }
            }
            // With no tap on the trunk the pending sap is discarded, so sap does not pile up on an
            // untapped tree.
            _freeSaps = 0;
        }

        private bool IsOnTrunk(Vector2 point)
        {
            foreach (TreeSegment segment in _trunkSegments)
            {
                // Segment boxes are built from the world position and the sprite size, the same
                // area Draw covers.
                Rectangle bounds = new Rectangle((int)segment.Position.X, (int)segment.Position.Y, segment.SpriteBounds.Width, segment.SpriteBounds.Height);
                if (GeomUtils.IsWithinBounds(point.X, point.Y, bounds))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws into an open batch from the base up; the canopy shows once fully grown.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (_trunkBase == null)
            {
                return;
            }
            // The base is always drawn; trunk pieces follow from the bottom up, so a growing tree
            // shows only its lower pieces.
            spriteBatch.Draw(_texture, _trunkBase.Position, _trunkBase.SpriteBounds, Color.White);
            int grownTrunkCount = GetGrownTrunkCount();
            for (int i = 0; i < grownTrunkCount; i++)
            {
                spriteBatch.Draw(_texture, _trunkSegments[i].Position, _trunkSegments[i].SpriteBounds, Color.White);
            }
            if (Age == TreeAge.FULLY_GROWN)
            {
                spriteBatch.Draw(_texture, _canopy.Position, _canopy.SpriteBounds, Color.White);
            }
        }

        public void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            // Invariant culture keeps decimal separators the same on every machine, so saved
            // floats read back identically.
            CultureInfo culture = CultureInfo.InvariantCulture;
            xmlWriter.WriteAttributeString("ID", ID.ToString(culture));
            xmlWriter.WriteAttributeString("Species", ((int)_treeSpecies).ToString(culture));
            xmlWriter.WriteAttributeString("TreeDataID", _treeData._id.ToString(culture));
            xmlWriter.WriteAttributeString("Size", ((int)_treeSize).ToString(culture));
            xmlWriter.WriteAttributeString("BaseCenterX", _baseCenter.X.ToString(culture));
            xmlWriter.WriteAttributeString("BaseCenterY", _baseCenter.Y.ToString(culture));
            xmlWriter.WriteAttributeString("GrowTimeMS", _growTimeMS.ToString(culture));
            xmlWriter.WriteAttributeString("GrowTimeRemainingMS", _growTimeRemainingMS.ToString(culture));
            xmlWriter.WriteAttributeString("FruitTimeMS", _fruitTimeMS.ToString(culture));
            xmlWriter.WriteAttributeString("FruitTimeRemainingMS", _fruitTimeRemainingMS.ToString(culture));
            xmlWriter.WriteAttributeString("SapTimeMS", _sapTimeMS.ToString(culture));
            xmlWriter.WriteAttributeString("SapTimeRemainingMS", _sapTimeRemainingMS.ToString(culture));
            xmlWriter.WriteAttributeString("FreeFruits", _freeFruits.ToString(culture));
            xmlWriter.WriteAttributeString("LastUpdateTicks", _lastUpdateTicks.ToString(culture));
        }

        public void ReadXMLAttributes(XElement treeElement)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            ID = int.Parse(treeElement.Attribute("ID").Value, culture);
            _treeSpecies = (TreeSpecies)int.Parse(treeElement.Attribute("Species").Value, culture);
            TreeData treeData;
            // If the saved data ID is no longer known, the TreeData given to the constructor stays
            // in place.
            if (BiomeHandler.TreeDataDict.TryGetValue(int.Parse(treeElement.Attribute("TreeDataID").Value, culture), out treeData))
            {
                _treeData = treeData;
            }
            Vector2 baseCenter = new Vector2(float.Parse(treeElement.Attribute("BaseCenterX").Value, culture), float.Parse(treeElement.Attribute("BaseCenterY").Value, culture));
            // Generate stores the current Map, so Map should be set before reading. It also
            // rebuilds the segments from the saved species and size, and the timers are then
            // overwritten with their saved values.
            Generate(Map, baseCenter, (TreeSize)int.Parse(treeElement.Attribute("Size").Value, culture));
            _growTimeMS = float.Parse(treeElement.Attribute("GrowTimeMS").Value, culture);
            _growTimeRemainingMS = float.Parse(treeElement.Attribute("GrowTimeRemainingMS").Value, culture);
            _fruitTimeMS = float.Parse(treeElement.Attribute("FruitTimeMS").Value, culture);
            _fruitTimeRemainingMS = float.Parse(treeElement.Attribute("FruitTimeRemainingMS").Value, culture);
            _sapTimeMS = float.Parse(treeElement.Attribute("SapTimeMS").Value, culture);
            _sapTimeRemainingMS = float.Parse(treeElement.Attribute("SapTimeRemainingMS").Value, culture);
            _freeFruits = int.Parse(treeElement.Attribute("FreeFruits").Value, culture);
            // Restoring the saved ticks makes the first Update after loading count the real time
            // that has passed since the save as growth.
            _lastUpdateTicks = long.Parse(treeElement.Attribute("LastUpdateTicks").Value, culture);
        }
    }
}
