/*
 * Makes lettuce a crop that grows in the world. Planting roots it as a small sprout that cannot be
 * picked up or sucked in. The host adds elapsed time each update and promotes it to MATURE after
 * six minutes, then sends the new state to clients through an item action. SetGrowthState is the
 * single place that applies a state's pickup rules and sprite, and save loading, network loading
 * and picking up all go through it. Growth time and state are saved in XML and sent in network
 * snapshots.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    /// <summary>
    /// Lettuce. Planted from a seed it stands rooted in the ground (FRUITED_PLANTED) and grows
    /// for GROWTH_TIME_MS until it is MATURE; only then can it be picked up and eaten.
    /// </summary>
    class ConsumableLettuce : Consumable
    {
        /// <summary>
        /// Six minutes in milliseconds, which is 360000.
        /// </summary>
        const int GROWTH_TIME_MS = 6 * 60 * 1000;

        /// <summary>
        /// Milliseconds grown so far. It only increases while planted, and the host compares it
        /// with GROWTH_TIME_MS.
        /// </summary>
        public int _curGrowthTimeMS;
        GrowthState _growthState = GrowthState.FRUIT;
        Rectangle _matureBounds;
        Rectangle _sproutBounds;

        public ConsumableLettuce() : base("food_lettuce", 0.15f)
        {
            Name = "Lettuce";
            Description = "A crisp head of lettuce.";
            Stackable = true;
            AutoOrganizeString = "forager";
            NewInventoryItemType = InventoryItemType.FOOD_LETTUCE;
            _matureBounds = SpriteBounds;
            _sproutBounds = ContentHandler.GetItemTextureBounds("food_lettuce_sprout");
        }

        public GrowthState GrowthState
        {
            get { return _growthState; }
        }

        public override void Planted()
        {
            base.Planted();
            SetGrowthState(GrowthState.FRUITED_PLANTED, false);
        }

        public void SetGrowthState(GrowthState growthState, bool notifyNetwork)
        {
            _growthState = growthState;
            // A rooted sprout floats, so gravity does not move it, and only the planted state
            // blocks hand pickup and suction.
            bool rooted = growthState == GrowthState.FRUITED_PLANTED;
            Floating = rooted;
            AllowManualPickup = growthState != GrowthState.FRUITED_PLANTED;
            SuckableType = rooted ? SuckableType.NONE : SuckableType.NORMAL;
            Rectangle bounds = growthState == GrowthState.FRUITED_PLANTED ? _sproutBounds : _matureBounds;
            // The sprite's bottom edge is held in place so the head grows upward from the ground.
            // For example, Y 100 with height 16 gives bottom 116; switching to a 32-high sprite
            // moves Y to 84.
            if (bounds != SpriteBounds && bounds != Rectangle.Empty)
            {
                float bottom = Y + Height;
                SetSpriteBounds(bounds);
                Y = bottom - Height;
            }
            // Only the host sends state changes. Clients apply them through DoItemAction without
            // sending them on, which keeps messages from echoing back.
            if (notifyNetwork && NetworkUtils.IsHost)
            {
                DoItemAction(ItemAction.GROWTH_STATE, false, Vector2.Zero, (int)growthState);
            }
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            // Only a server-sent growth action changes state here. The base handler still runs for
            // every action.
            if (itemAction == ItemAction.GROWTH_STATE && fromServer)
            {
                SetGrowthState((GrowthState)additionalInt, false);
            }
            base.DoItemAction(itemAction, fromServer, additionalVector, additionalInt, fromPlayer);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            // Clients never advance the timer themselves; they wait for the host's GROWTH_STATE
            // action.
            if (_growthState != GrowthState.FRUITED_PLANTED || !NetworkUtils.IsHost)
            {
                return;
            }
            _curGrowthTimeMS += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_curGrowthTimeMS >= GROWTH_TIME_MS)
            {
                SetGrowthState(GrowthState.MATURE, true);
            }
        }

        /// <summary>
        /// Picking a mature head out of the ground frees it.
        /// </summary>
        public override void LocalPlayerPickedUp()
        {
            base.LocalPlayerPickedUp();
            // A mature head leaves the ground as plain fruit, which sets normal sprite, pickup and
            // suction again.
            if (_growthState == GrowthState.MATURE)
            {
                SetGrowthState(GrowthState.FRUIT, true);
            }
        }

        protected override void ExtendedTimePassed(long passedTimeTicks)
        {
            base.ExtendedTimePassed(passedTimeTicks);
            if (_growthState == GrowthState.FRUITED_PLANTED)
            {
                // Ticks are converted to milliseconds and capped at int.MaxValue before the cast.
                // The state change itself waits for the next host Update to see the timer past the
                // limit.
                _curGrowthTimeMS += (int)System.Math.Min(int.MaxValue, passedTimeTicks / System.TimeSpan.TicksPerMillisecond);
            }
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("GrowthState");
            xmlWriter.WriteString(((int)_growthState).ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("GrowthTime");
            xmlWriter.WriteString(_curGrowthTimeMS.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            // The timer is restored before the state. Both attributes are optional, and a missing
            // one keeps the current value.
            if (itemXMLData.Attribute("GrowthTime") != null)
            {
                _curGrowthTimeMS = int.Parse(itemXMLData.Attribute("GrowthTime").Value, CultureInfo.InvariantCulture);
            }
            if (itemXMLData.Attribute("GrowthState") != null)
            {
                SetGrowthState((GrowthState)int.Parse(itemXMLData.Attribute("GrowthState").Value, CultureInfo.InvariantCulture), false);
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write((int)_growthState);
            outmsg.Write(_curGrowthTimeMS);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // The read order matches NetworkSerialize: state first, then timer.
            GrowthState growthState = (GrowthState)inmsg.ReadInt32();
            _curGrowthTimeMS = inmsg.ReadInt32();
            SetGrowthState(growthState, false);
        }
    }
}
