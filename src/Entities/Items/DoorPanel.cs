/*
 * A placeable door control. When the panel is unpowered or the player lacks access, Use plays a
 * denied sound. Otherwise it toggles the closest rigged door among the chunk's nearby static
 * prefabs within 192 units and plays a granted sound. Access is a level check: a level of 0 or
 * below lets anyone in, and a higher level needs an AccessCard with at least that level among all
 * items AllItemsRecursive yields from the player's inventory. The powered state and the level are
 * saved to XML and sent over the network, in that order.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A wall-mounted door control. Powered, it opens or shuts the nearest door within RANGE for
    /// a player whose inventory holds an access card of at least the panel's level.
    /// </summary>
    class DoorPanel : Placeable
    {
        /// <summary>
        /// Reach in world units: 6 * 32 = 192.
        /// </summary>
        const float RANGE = 6 * 32f;

        /// <summary>
        /// Required card level. The default of 0 needs no card.
        /// </summary>
        int _level;

        public DoorPanel() : base("Door Panel", "door_panel")
        {
            Name = "Door Panel";
            Description = "Controls a nearby door. Needs power and a suitable access card.";
            NewInventoryItemType = InventoryItemType.DOOR_PANEL;
            WorldCursorOverrideType = CursorType.USE;
        }

        public int GetLevel()
        {
            return _level;
        }

        public void SetLevel(int level)
        {
            _level = level;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            // A panel that is not in the world or has no chunk does nothing when used, and plays
            // no sound.
            if (!IsInWorld || CurChunk == null)
            {
                return;
            }
            // Power is checked before the inventory is searched; either failure gives the same
            // denied sound.
            if (!IsPowered() || !HasAccess(playerEntity))
            {
                AudioHandler.PlayPositionalSoundFX("access_denied", CurGlobalCenter);
                return;
            }
            RiggedDoor door = FindNearestDoor();
            if (door == null)
            {
                // With no door in range, nothing toggles and no sound plays.
                return;
            }
            if (door.IsOpen)
            {
                door.Close();
            }
            else
            {
                door.Open();
            }
            AudioHandler.PlayPositionalSoundFX("access_granted", CurGlobalCenter);
        }

        bool HasAccess(PlayerEntity playerEntity)
        {
            if (_level <= 0)
            {
                return true;
            }
            foreach (InventoryItem item in playerEntity.GetInventory().AllItemsRecursive())
            {
                AccessCard card = item as AccessCard;
                // Any card that meets the level is enough. Example: a level 2 panel accepts a
                // level 3 card but refuses a level 1 card.
                if (card != null && card.GetLevel() >= _level)
                {
                    return true;
                }
            }
            return false;
        }

        RiggedDoor FindNearestDoor()
        {
            RiggedDoor nearest = null;
            // Starting at RANGE means only doors strictly closer than 192 units count. On a tie,
            // the door found first wins because the comparison is strict.
            float nearestDistance = RANGE;
            foreach (StaticPrefab staticPrefab in CurChunk.NearbyStaticPrefabs)
            {
                RiggedDoor door = staticPrefab as RiggedDoor;
                if (door == null)
                {
                    continue;
                }
                // Measured centre to centre.
                float distance = GeomUtils.distance(CurGlobalCenter, door.GlobalCenter);
                if (distance < nearestDistance)
                {
                    nearest = door;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("Powered");
            // bool.ToString writes "True" or "False", which bool.Parse reads back.
            xmlWriter.WriteString(IsPowered().ToString());
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("Level");
            xmlWriter.WriteString(_level.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("Powered") != null)
            {
                SetPowered(bool.Parse(itemXMLData.Attribute("Powered").Value));
            }
            if (itemXMLData.Attribute("Level") != null)
            {
                // Set directly, like SetLevel.
                _level = int.Parse(itemXMLData.Attribute("Level").Value, CultureInfo.InvariantCulture);
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(IsPowered());
            outmsg.Write(_level);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // Matches NetworkSerialize: base fields, then the powered bool, then the Int32 level.
            SetPowered(inmsg.ReadBoolean());
            _level = inmsg.ReadInt32();
        }
    }
}
