/*
 * Grows fruit on a bush made of a trunk and its leaf clusters. Each Update counts down a
 * millisecond timer and gains one free fruit when it expires, plus one for every full grow period
 * that passed since the previous update. Each call then spends at most one free fruit, hanging a
 * floating item tagged with the bush's ID, and stops once the attached fruit reaches the cap.
 * WriteXMLAttributes saves the timer and counters, and ReadAdditionalXMLAttributes restores only
 * the free-fruit count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Flora
{
    /// <summary>
    /// A bush standing on the ground at BaseCenter: a trunk with leaf clusters on its limb tips.
    /// The host grows one fruit in the leaves every GetTimeToNextFruit() seconds, up to one per
    /// cluster; fruit hangs from the bush until picked or the bush breaks.
    /// </summary>
    class Bush
    {
        private const int FRUIT_GROW_SECONDS = 600;

        public static Dictionary<int, Bush> _bushByIDDict = new Dictionary<int, Bush>();

        /// <summary>
        /// Fruit grown but not yet hung. Update hangs at most one per call, so a backlog drains
        /// over several updates.
        /// </summary>
        public int _freeFruits;
        /// <summary>
        /// Milliseconds until the next fruit. It starts at a full period of 600 000 ms.
        /// </summary>
        public int _timeToNextFruit = FRUIT_GROW_SECONDS * 1000;
        /// <summary>
        /// SpaceGame._curTime at the last update, in ticks. While it is 0, no time away is counted.
        /// </summary>
        public long _lastUpdateTicks;

        private BushTrunkData _bushTrunkData;

        private Bush(BushTrunkData bushTrunkData, Map map, Vector2 baseCenter, BushTrunk trunk, List<BushLeafCluster> leafClusters)
        {
            _bushTrunkData = bushTrunkData;
            Map = map;
            BaseCenter = baseCenter;
            Trunk = trunk;
            LeafClusters = leafClusters;
            ID = -1;
        }

        public static Bush BushConstructor(BushTrunkData bushTrunkData, Map map, Vector2 baseCenter, BushTrunk trunk, List<BushLeafCluster> leafClusters)
        {
            return new Bush(bushTrunkData, map, baseCenter, trunk, leafClusters);
        }

        /// <summary>
        /// Seconds a bush takes to grow one fruit.
        /// </summary>
        public static int GetTimeToNextFruit()
        {
            return FRUIT_GROW_SECONDS;
        }

        public int ID { get; set; }

        public Map Map { get; set; }

        public Chunk CurChunk { get; set; }

        public Vector2 BaseCenter { get; set; }

        public BushTrunk Trunk { get; private set; }

        public List<BushLeafCluster> LeafClusters { get; private set; }

        public void SetGrowTimeRemaining(int remainingSeconds)
        {
            // Turns saved seconds into the millisecond countdown, wrapping values past one period.
            // For example, 650 s gives 50 000 ms. Exactly 600 gives 0, so the next Update grows a
            // fruit at once, and zero or negative starts a full period.
            _timeToNextFruit = remainingSeconds > 0 ? (remainingSeconds % FRUIT_GROW_SECONDS) * 1000 : FRUIT_GROW_SECONDS * 1000;
        }

        private int GetMaxFruits()
        {
            // The cap is the larger of the cluster count and the direct fruit spot count. For
            // example, 3 clusters and 5 spots allow 5 fruits.
            return Math.Max(LeafClusters.Count, _bushTrunkData.DirectFruitPositions == null ? 0 : _bushTrunkData.DirectFruitPositions.Count);
        }

        private int CountAttachedFruits()
        {
            int count = 0;
            // Only live items in the current chunk's NearbyItems list whose AttachedBushID matches
            // this bush's ID are counted.
            foreach (InventoryItem item in CurChunk.NearbyItems)
            {
                if (item.AttachedBushID == ID && !item.IsDead)
                {
                    count++;
                }
            }
            return count;
        }

        public void Update(GameTime gameTime)
        {
            // Growth needs a map and a chunk, because CountAttachedFruits reads CurChunk. It is
            // skipped entirely while connected to a remote server.
            if (NetworkUtils.IsConnectedToRemoteServer || Map == null || CurChunk == null)
            {
                return;
            }
            // Time spent asleep in an unloaded chunk is grown at once.
            if (_lastUpdateTicks > 0 && SpaceGame._curTime > _lastUpdateTicks)
            {
                // Only whole periods count: 1 500 000 ms away gives 2 extra free fruits. Gaps of
                // one second or less add nothing, and the leftover part of a period is not taken
                // off the timer.
                long awayMS = (SpaceGame._curTime - _lastUpdateTicks) / TimeSpan.TicksPerMillisecond;
                if (awayMS > 1000)
                {
                    _freeFruits += (int)(awayMS / (FRUIT_GROW_SECONDS * 1000L));
                }
            }
            // Stamped on every update so the next call measures only the new gap.
            _lastUpdateTicks = SpaceGame._curTime;

            _timeToNextFruit -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_timeToNextFruit <= 0)
            {
                // Reset to a full period rather than carrying the overshoot, so frame time past
                // zero is not counted toward the next fruit.
                _timeToNextFruit = FRUIT_GROW_SECONDS * 1000;
                _freeFruits++;
            }
            if (_freeFruits <= 0)
            {
                return;
            }
            if (CountAttachedFruits() >= GetMaxFruits())
            {
                // At or above the cap the backlog is discarded, not kept. Fruit picked later is
                // replaced only by new timer expiries.
                _freeFruits = 0;
                return;
            }
            _freeFruits--;
            GrowFruit();
        }

        /// <summary>
        /// Hangs a fruit in a random leaf cluster, or at one of the trunk's own fruit spots.
        /// </summary>
        private void GrowFruit()
        {
            InventoryItemType fruitType = InventoryItemType.NULL;
            Vector2 fruitPosition = BaseCenter;
            // Only clusters whose data lists fruit types can bear fruit. One is picked at random,
            // then a random type from it, placed at that cluster's fruit position.
            List<BushLeafCluster> fruitingClusters = LeafClusters.FindAll(cluster => cluster.Data != null && cluster.Data.FruitTypes.Count > 0);
            if (fruitingClusters.Count > 0)
            {
                BushLeafCluster cluster = fruitingClusters[MathUtils.random.Next(fruitingClusters.Count)];
                fruitType = cluster.Data.FruitTypes[MathUtils.random.Next(cluster.Data.FruitTypes.Count)];
                fruitPosition = cluster.GetFruitPosition();
            }
            else if (_bushTrunkData.DirectFruitTypes != null && _bushTrunkData.DirectFruitTypes.Count > 0)
            {
                // The same index picks both the type and its spot, so DirectFruitPositions must be
                // at least as long as DirectFruitTypes.
                int index = MathUtils.random.Next(_bushTrunkData.DirectFruitTypes.Count);
                fruitType = _bushTrunkData.DirectFruitTypes[index];
                Vector2 spot = _bushTrunkData.DirectFruitPositions[index];
                if (Trunk.Flipped)
                {
                    // Mirrors the spot across the sprite width for a flipped trunk. For example, x
                    // 10 on a 64-wide sprite becomes 54.
                    spot.X = _bushTrunkData.SpriteBounds.Width - spot.X;
                }
                fruitPosition = Trunk.Position + spot;
            }
            // With no fruiting source or no item for the type, nothing grows, and the free fruit
            // already taken for this call is not given back.
            InventoryItem fruit = fruitType == InventoryItemType.NULL ? null : InventoryItemHandler.GetNewItemByItemType(fruitType);
            if (fruit == null)
            {
                return;
            }
            // Centres the item on the chosen point.
            fruit.X = fruitPosition.X - fruit.Width / 2;
            fruit.Y = fruitPosition.Y - fruit.Height / 2;
            // This is the tag CountAttachedFruits matches when checking the cap.
            fruit.AttachedBushID = ID;
            fruit.Floating = true;
            Map.ServerOnlyAddItem(fruit);
        }

        /// <summary>
        /// Only plays break particles, at each cluster's fruit position and at the base. It does
        /// not remove the bush or its fruit.
        /// </summary>
        public void Break()
        {
            foreach (BushLeafCluster cluster in LeafClusters)
            {
                ParticleHandler.TriggerManagedOnce("ParticleEffects/generic_break", cluster.GetFruitPosition(), ParticleDepth.OVER_LIGHTING, 0f);
            }
            ParticleHandler.TriggerManagedOnce("ParticleEffects/generic_break", BaseCenter, ParticleDepth.OVER_LIGHTING, 0f);
        }

        /// <summary>
        /// Draws into an open batch: trunk first, then the leaves over it.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            Trunk.Draw(spriteBatch);
            foreach (BushLeafCluster cluster in LeafClusters)
            {
                cluster.Draw(spriteBatch);
            }
        }

        public void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            // Invariant culture keeps the numbers readable on any locale. The booleans use
            // bool.ToString, which is not culture-dependent.
            CultureInfo culture = CultureInfo.InvariantCulture;
            xmlWriter.WriteAttributeString("ID", ID.ToString(culture));
            xmlWriter.WriteAttributeString("BaseCenterX", BaseCenter.X.ToString(culture));
            xmlWriter.WriteAttributeString("BaseCenterY", BaseCenter.Y.ToString(culture));
            xmlWriter.WriteAttributeString("BushTrunkDataID", _bushTrunkData.ID.ToString(culture));
            xmlWriter.WriteAttributeString("TrunkLastX", Trunk.Position.X.ToString(culture));
            xmlWriter.WriteAttributeString("TrunkLastY", Trunk.Position.Y.ToString(culture));
            xmlWriter.WriteAttributeString("TrunkFlipped", Trunk.Flipped.ToString());
            xmlWriter.WriteAttributeString("TimeToNextFruit", _timeToNextFruit.ToString(culture));
            xmlWriter.WriteAttributeString("LastUpdateTicks", _lastUpdateTicks.ToString(culture));
            xmlWriter.WriteAttributeString("FreeFruits", _freeFruits.ToString(culture));
            // One leafCluster child element per cluster, written after all the bush's attributes,
            // since XmlWriter needs attributes before child content.
            foreach (BushLeafCluster cluster in LeafClusters)
            {
                xmlWriter.WriteStartElement("leafCluster");
                xmlWriter.WriteAttributeString("BushLeafClusterDataID", cluster.Data.ID.ToString(culture));
                xmlWriter.WriteAttributeString("LastX", cluster.Position.X.ToString(culture));
                xmlWriter.WriteAttributeString("LastY", cluster.Position.Y.ToString(culture));
                xmlWriter.WriteAttributeString("Scale", cluster.Scale.ToString(culture));
                xmlWriter.WriteAttributeString("Flipped", cluster.Flipped.ToString());
                xmlWriter.WriteAttributeString("Rotation", cluster.Rotation.ToString(culture));
                xmlWriter.WriteEndElement();
            }
        }

        public void ReadAdditionalXMLAttributes(XElement bushElement)
        {
            // A save without this attribute leaves the current count unchanged.
            if (bushElement.Attribute("FreeFruits") != null)
            {
                _freeFruits = int.Parse(bushElement.Attribute("FreeFruits").Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
