/*
 * Turns one player's saved state into a single "player" XML element and back. WritePlayerData
 * stores the scalar values and the slot, quick-slot and held-item GUIDs as attributes, then writes
 * the flags as "flag" children and the inventory as nested "inventoryItem" elements through the
 * recursive WriteItem. ReadPlayerData parses the same shape and rebuilds the inventory through
 * ReadItem, re-linking satchel pouches on the way. Only after that does it resolve the stored
 * GUIDs against the rebuilt inventory, so that restore must come first. Instance fields carry the
 * flags, quick slots and slot CSV between loads and saves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// The saved state of one player that is not part of the entity itself: story flags, quick
    /// slot and manual slot choices, the inventory; plus the local player's wrist scanner targets.
    /// WritePlayerData/ReadPlayerData turn it, with the inventory, into the players-table XML.
    /// </summary>
    class Serializer
    {
        public static RenderTarget2D _wristScannerRT;
        public static RenderTarget2D _tempWristScannerRT;
        public static bool[] _mapData;

        /// <summary>
        /// Written in dictionary order and cleared before each read, so loading replaces the flags
        /// rather than merging with them.
        /// </summary>
        public Dictionary<string, bool> _booleanFlagsDict = new Dictionary<string, bool>();
        public HeldItem _qsItemQ;
        public HeldItem _qsItemE;
        /// <summary>
        /// Refreshed from the HUD only when the local player is written; for other players it keeps
        /// the value last read, or null.
        /// </summary>
        public string ManualSlotCSV;

        public string WritePlayerData(PlayerEntity player)
        {
            StringBuilder builder = new StringBuilder();
            // Without the declaration the result is a bare element that XElement.Parse in
            // ReadPlayerData reads back directly.
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (XmlWriter xmlWriter = XmlWriter.Create(builder, settings))
            {
                xmlWriter.WriteStartElement("player");
                xmlWriter.WriteAttributeString("Name", player.Name ?? "");
                // Invariant culture keeps a value such as 12.5 from being written as "12,5" on
                // comma-decimal systems; ReadPlayerData parses it with the same culture.
                xmlWriter.WriteAttributeString("Health", player.Health.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("LastMapName", player.LastMapName ?? "");
                // The manual scroll slots are taken from the static HUD, so they are captured only
                // when saving the local player.
                if (player == SpaceGame._playerEntity)
                {
                    ManualSlotCSV = GetManualSlotCSV();
                }
                if (ManualSlotCSV != null)
                {
                    xmlWriter.WriteAttributeString("ManualSlotCSV", ManualSlotCSV);
                }
                // Quick slots and the held item are saved only as inventory GUIDs; on load they
                // are looked up among the restored items rather than created anew.
                if (_qsItemQ != null)
                {
                    xmlWriter.WriteAttributeString("QuickSlotQ", _qsItemQ.InventoryItemGuid.ToString());
                }
                if (_qsItemE != null)
                {
                    xmlWriter.WriteAttributeString("QuickSlotE", _qsItemE.InventoryItemGuid.ToString());
                }
                if (player.HeldItem != null)
                {
                    xmlWriter.WriteAttributeString("HeldItem", player.HeldItem.InventoryItemGuid.ToString());
                }

                foreach (KeyValuePair<string, bool> flag in _booleanFlagsDict)
                {
                    xmlWriter.WriteStartElement("flag");
                    xmlWriter.WriteAttributeString("Key", flag.Key);
                    xmlWriter.WriteAttributeString("Value", flag.Value.ToString());
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteStartElement("inventory");
                Container inventory = player.GetInventory();
                if (inventory != null)
                {
                    // Holding the container's lock keeps Contents from changing during the
                    // enumeration, as far as other writers take the same lock.
                    lock (inventory.LockObject)
                    {
                        foreach (InventoryItem item in inventory.Contents)
                        {
                            WriteItem(xmlWriter, item);
                        }
                    }
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            return builder.ToString();
        }

        /// <summary>
        /// The hotbar mode, then each manual slot's item GUID and item type ("0,0" when empty),
        /// every entry followed by a comma, as NewHUD.ParseManualScrollSlotCSV reads them back.
        /// </summary>
        private static string GetManualSlotCSV()
        {
            // For example, mode 1 with two slots, one empty and one holding an item of type 7,
            // gives "1,0,0,<guid>,7,", including the trailing comma.
            StringBuilder csv = new StringBuilder((int)NewHUD.ScrollSlotState + ",");
            foreach (NewScrollSlot scrollSlot in NewHUD._manualScrollSlots)
            {
                InventoryItem item = scrollSlot.SelectedItem;
                csv.Append(item == null ? "0,0," : item.InventoryItemGuid + "," + (int)item.NewInventoryItemType + ",");
            }
            return csv.ToString();
        }

        /// <summary>
        /// Restores what WritePlayerData wrote. Items the player held or had in quick slots are
        /// taken from the restored inventory when they are there, so nothing is doubled.
        /// </summary>
        public void ReadPlayerData(PlayerEntity player, string playerData)
        {
            XElement root = XElement.Parse(playerData);
            XAttribute attribute = root.Attribute("Name");
            // An empty saved name leaves the player's current name in place.
            if (attribute != null && attribute.Value.Length > 0)
            {
                player.Name = attribute.Value;
            }
            attribute = root.Attribute("Health");
            if (attribute != null)
            {
                // A Health value that is not a number throws FormatException here, and the rest of
                // the load does not run.
                player.Health = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
            }
            attribute = root.Attribute("LastMapName");
            // The empty string written for a null map name is turned back into null, so null
            // round-trips.
            player.LastMapName = attribute != null && attribute.Value.Length > 0 ? attribute.Value : null;
            attribute = root.Attribute("ManualSlotCSV");
            ManualSlotCSV = attribute != null ? attribute.Value : null;

            _booleanFlagsDict.Clear();
            foreach (XElement flagElement in root.Elements("flag"))
            {
                // Indexer assignment means a repeated key keeps its last value; bool.Parse accepts
                // the "True"/"False" text that bool.ToString wrote.
                _booleanFlagsDict[flagElement.Attribute("Key").Value] = bool.Parse(flagElement.Attribute("Value").Value);
            }

            Container inventory = player.GetInventory();
            XElement inventoryElement = root.Element("inventory");
            if (inventory != null && inventoryElement != null)
            {
                // The current items are cleared only when a saved inventory element exists;
                // without one they are kept.
                inventory.ClearContentsSafe();
                foreach (XElement itemElement in inventoryElement.Elements("inventoryItem"))
                {
                    InventoryItem item = ReadItem(itemElement);
                    // ReadItem returns null for unknown item types, and those items are dropped.
                    if (item != null)
                    {
                        inventory.AddToContentsSafe(item);
                        InventoryItem.AddInventoryItemToDictionaryRecursively(item);
                        RestorePouch(player, item);
                    }
                }
                // The MEG tools are given together; finding them in the restored pouch caches them again.
                if (player.GetKeyItemIfExists(InventoryItemType.WRIST_LASER) != null)
                {
                    player.GiveAllMegIfNeeded();
                }
            }

            // This runs after the inventory rebuild, so the GUIDs resolve to the restored
            // instances; a missing, unparsable or unmatched GUID leaves the player's current held
            // item.
            HeldItem held = FindHeldItem(inventory, root.Attribute("HeldItem"), player.HeldItem);
            if (held != null)
            {
                player.EquipHeldItem(held, false);
            }
            // Quick slot E falls back to index 0 of the remote quick-slot array, and Q falls back
            // to index 1.
            _qsItemE = FindHeldItem(inventory, root.Attribute("QuickSlotE"), player._remoteQuickSlotItems[0]);
            _qsItemQ = FindHeldItem(inventory, root.Attribute("QuickSlotQ"), player._remoteQuickSlotItems[1]);
        }

        /// <summary>
        /// The restored satchels replace the empty ones the player was made with.
        /// </summary>
        private static void RestorePouch(PlayerEntity player, InventoryItem item)
        {
            // The type checks run in order, and any other item type leaves every pouch unchanged.
            if (item is KeyItemSatchel)
            {
                player._keyItemPouch = (KeyItemSatchel)item;
            }
            else if (item is BlockSatchel)
            {
                player._blockPouch = (BlockSatchel)item;
            }
            else if (item is CraftingSatchel)
            {
                player._craftingPouch = (CraftingSatchel)item;
            }
            else if (item is TrashSatchel)
            {
                player._trashPouch = (TrashSatchel)item;
            }
        }

        private static HeldItem FindHeldItem(Container inventory, XAttribute guidAttribute, HeldItem fallback)
        {
            Guid guid;
            if (guidAttribute == null || !Guid.TryParse(guidAttribute.Value, out guid))
            {
                return fallback;
            }
            // The "as" cast yields null when the GUID belongs to an item that is not a HeldItem,
            // so the fallback is used then too.
            HeldItem found = inventory != null ? inventory.FindMatchingItem(guid) as HeldItem : null;
            return found ?? fallback;
        }

        /// <summary>
        /// An item element as in chunk saves, with the contents of a container item nested in it.
        /// </summary>
        public static void WriteItem(XmlWriter xmlWriter, InventoryItem item)
        {
            xmlWriter.WriteStartElement("inventoryItem");
            // The type id is written first as an integer so that ReadItem can build the right
            // class before that item reads its own attributes.
            xmlWriter.WriteAttributeString("NewInventoryItemType", "" + (int)item.NewInventoryItemType);
            item.WriteXMLAttributes(xmlWriter);
            ContainerItem containerItem = item as ContainerItem;
            // A container item that has no container UI is written with no children.
            if (containerItem != null && containerItem.GetContainerUI() != null)
            {
                Container container = containerItem.GetContainerUI();
                lock (container.LockObject)
                {
                    foreach (InventoryItem content in container.Contents)
                    {
                        // Recursion nests each container's contents inside its element, so a
                        // satchel inside a satchel becomes two levels of inventoryItem.
                        WriteItem(xmlWriter, content);
                    }
                }
            }
            xmlWriter.WriteEndElement();
        }

        public static InventoryItem ReadItem(XElement itemElement)
        {
            // A missing type attribute throws NullReferenceException, and a non-integer value
            // throws FormatException.
            InventoryItem item = InventoryItemHandler.GetNewItemByItemTypeID(int.Parse(itemElement.Attribute("NewInventoryItemType").Value, CultureInfo.InvariantCulture));
            if (item == null)
            {
                Logger.WriteLine("Saved item of unknown type skipped: " + itemElement.Attribute("NewInventoryItemType").Value);
                return null;
            }
            item.ReadXMLAttributes(itemElement);
            ContainerItem containerItem = item as ContainerItem;
            if (containerItem != null && containerItem.GetContainerUI() != null)
            {
                // Only direct child inventoryItem elements are read here, each one recursively,
                // which mirrors the nesting that WriteItem produces.
                foreach (XElement contentElement in itemElement.Elements("inventoryItem"))
                {
                    InventoryItem content = ReadItem(contentElement);
                    // An unknown nested item is skipped the same way as an unknown top-level one.
                    if (content != null)
                    {
                        containerItem.GetContainerUI().AddToContentsSafe(content);
                    }
                }
            }
            return item;
        }
    }
}
