/*
 * Turns item type ids, class names and id strings into new InventoryItem objects, and writes and
 * reads items for network messages and for the inventoryItems table. Initialize scans the assembly
 * once. It maps each concrete item class that has a parameterless constructor by class name, and
 * also by item type when that type can be read from the constructor's IL. Classes whose type can't
 * be read wait in a list until a type lookup misses. Lookups by type try data items first, then
 * the type map, then those waiting constructors. Both serialisers write the type id first, so the
 * reader can build the right class before handing it the rest of the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// Creates items from their type, id, class name or unique id string, and (de)serialises them
    /// for the network and the save database. Compiled item classes are found by reflection:
    /// each sets its NewInventoryItemType in its parameterless constructor.
    /// </summary>
    static class InventoryItemHandler
    {
        /// <summary>
        /// Parent classes win over subclasses that share a type (see Initialize). Guarded by _lock.
        /// </summary>
        static Dictionary<InventoryItemType, ConstructorInfo> _constructorByItemType = new Dictionary<InventoryItemType, ConstructorInfo>();
        /// <summary>
        /// Keyed by the short class name, compared case-insensitively; when two classes share a
        /// name, the one enumerated later overwrites the first.
        /// </summary>
        static Dictionary<string, ConstructorInfo> _constructorByClassName = new Dictionary<string, ConstructorInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Constructors whose item type the IL scan could not find; the first type lookup that
        /// misses the map empties this list in one go.
        /// </summary>
        static List<ConstructorInfo> _unresolvedConstructors = new List<ConstructorInfo>();
        /// <summary>
        /// Guards the three collections and _initialized.
        /// </summary>
        static readonly object _lock = new object();
        static bool _initialized;

        /// <summary>
        /// Safe to call before every lookup: only the first call scans, and later calls return as
        /// soon as they see the flag under the lock.
        /// </summary>
        public static void Initialize()
        {
            lock (_lock)
            {
                if (_initialized)
                {
                    return;
                }
                // Set before the scan, so a scan that throws part way is not repeated by later
                // calls.
                _initialized = true;

                foreach (Type type in typeof(InventoryItem).Assembly.GetTypes())
                {
                    // Only concrete, closed types that derive from InventoryItem can be built with
                    // Invoke(null).
                    if (type.IsAbstract || type.ContainsGenericParameters || !typeof(InventoryItem).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    // Public or not, but it must take no arguments; classes without such a
                    // constructor can't be built here and are skipped.
                    ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (constructor == null)
                    {
                        continue;
                    }
                    _constructorByClassName[type.Name] = constructor;

                    InventoryItemType itemType;
                    if (TryReadItemTypeFromConstructor(constructor, out itemType))
                    {
                        // A subclass that keeps its parent's type is a variant; the parent is
                        // the item of that type.
                        ConstructorInfo existing;
                        // Replace only when the slot is empty or this class is a base of the
                        // stored one. Example: if a subclass of GoldOre that also sets GOLD_ORE is
                        // met first, it is stored and GoldOre then replaces it; in the other order
                        // GoldOre stays, since the subclass is not assignable from GoldOre.
                        // Between unrelated classes, the first one met keeps the type.
                        if (!_constructorByItemType.TryGetValue(itemType, out existing) || type.IsAssignableFrom(existing.DeclaringType))
                        {
                            _constructorByItemType[itemType] = constructor;
                        }
                    }
                    else
                    {
                        // Left for ResolveUnreadConstructors, which runs them to learn their type.
                        _unresolvedConstructors.Add(constructor);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the constant stored by "NewInventoryItemType = InventoryItemType.X" in the
        /// constructor body, without running it (the last such store wins).
        /// </summary>
        static bool TryReadItemTypeFromConstructor(ConstructorInfo constructor, out InventoryItemType itemType)
        {
            // Scans the raw CIL for call (0x28) or callvirt (0x6F) followed by a four-byte method
            // token. It keeps those that resolve to the NewInventoryItemType setter and reads the
            // int constant pushed right before each one; later matches overwrite earlier ones.
            itemType = InventoryItemType.NULL;
            MethodBody body = constructor.GetMethodBody();
            // GetMethodBody gives null when there is no IL body, so the type stays unknown.
            if (body == null)
            {
                return false;
            }
            byte[] il = body.GetILAsByteArray();
            bool found = false;
            // Starts at 1 so that a constant can sit before the call, and stops where fewer than
            // four token bytes remain.
            for (int i = 1; i + 4 < il.Length; i++)
            {
                if (il[i] != 0x28 && il[i] != 0x6F)
                {
                    continue;
                }
                int token = BitConverter.ToInt32(il, i + 1);
                // The token's top byte names its metadata table: 0x0A is MemberRef and 0x06 is
                // MethodDef, the tables a method call token points into; other tokens are skipped.
                if ((token >> 24) != 0x0A && (token >> 24) != 0x06)
                {
                    continue;
                }
                MethodBase method;
                try
                {
                    // Bytes that only look like a call can give a token that does not resolve;
                    // those are skipped.
                    method = constructor.Module.ResolveMethod(token);
                }
                catch (Exception)
                {
                    continue;
                }
                if (method == null || method.Name != "set_NewInventoryItemType")
                {
                    continue;
                }
                int value;
                // A setter call without a recognisable constant just before it is ignored, for
                // example when the value comes from a variable.
                if (TryReadConstantBefore(il, i, out value))
                {
                    itemType = (InventoryItemType)value;
                    found = true;
                }
            }
            return found;
        }

        static bool TryReadConstantBefore(byte[] il, int callIndex, out int value)
        {
            // Recognises the CIL loads of an int constant that end right at the call: ldc.i4 with
            // a four-byte operand, ldc.i4.s with a signed byte, and the one-byte ldc.i4.m1 to
            // ldc.i4.8.
            value = 0;
            if (callIndex >= 5 && il[callIndex - 5] == 0x20)
            {
                value = BitConverter.ToInt32(il, callIndex - 4);
                return true;
            }
            if (callIndex >= 2 && il[callIndex - 2] == 0x1F)
            {
                // Cast through sbyte so that 0xFF reads as -1, not 255.
                value = (sbyte)il[callIndex - 1];
                return true;
            }
            byte op = il[callIndex - 1];
            if (op >= 0x15 && op <= 0x1E)
            {
                // 0x15 is ldc.i4.m1, so 0x15 gives -1, 0x16 gives 0 and 0x1E gives 8.
                value = op - 0x16;
                return true;
            }
            return false;
        }

        static InventoryItem Construct(ConstructorInfo constructor)
        {
            try
            {
                // A constructor that throws is logged with its inner exception and gives null
                // instead of propagating.
                return (InventoryItem)constructor.Invoke(null);
            }
            catch (TargetInvocationException e)
            {
                Logger.WriteLine("Item creation failed for " + constructor.DeclaringType.Name + ": " + e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Data items (XML and mod JSON) come first, so a mod can replace a built-in item by
        /// reusing its id. Unknown types give null.
        /// </summary>
        public static InventoryItem GetNewItemByItemType(InventoryItemType itemType)
        {
            // These three markers mean no item, so nothing is built.
            if (itemType == InventoryItemType.NONE || itemType == InventoryItemType.NULL || itemType == InventoryItemType.NoItem)
            {
                return null;
            }
            // Also makes the maps ready on first use.
            Initialize();

            // Null until item data is loaded; until then only compiled classes are found.
            if (Config._dataInventoryItemByID != null)
            {
                InventoryItem dataItem = Config.GetNewDataInventoryItem((int)itemType);
                if (dataItem != null)
                {
                    return dataItem;
                }
            }

            ConstructorInfo constructor;
            // Only the read is locked; the constructor runs outside the lock.
            lock (_lock)
            {
                _constructorByItemType.TryGetValue(itemType, out constructor);
            }
            if (constructor != null)
            {
                return Construct(constructor);
            }
            // A miss may be a class whose type only its running constructor reveals.
            return ResolveUnreadConstructors(itemType);
        }

        /// <summary>
        /// Classes whose type the IL scan could not read are built once to learn it.
        /// </summary>
        static InventoryItem ResolveUnreadConstructors(InventoryItemType itemType)
        {
            List<ConstructorInfo> pending;
            lock (_lock)
            {
                if (_unresolvedConstructors.Count == 0)
                {
                    return null;
                }
                // Copied and cleared under the lock, so each waiting constructor is run at most
                // once, and the constructors run without holding the lock.
                pending = new List<ConstructorInfo>(_unresolvedConstructors);
                _unresolvedConstructors.Clear();
            }
            InventoryItem match = null;
            foreach (ConstructorInfo constructor in pending)
            {
                // A constructor that throws is dropped for good, since the list has already been
                // cleared.
                InventoryItem item = Construct(constructor);
                if (item == null)
                {
                    continue;
                }
                lock (_lock)
                {
                    // Here the first class to claim a type keeps it, unlike the parent-first rule
                    // in Initialize.
                    if (!_constructorByItemType.ContainsKey(item.NewInventoryItemType))
                    {
                        _constructorByItemType.Add(item.NewInventoryItemType, constructor);
                    }
                }
                // The first item built of the wanted type is returned as the new item; the others
                // only serve to learn their types, and later lookups for those types go through
                // the map.
                if (match == null && item.NewInventoryItemType == itemType)
                {
                    match = item;
                }
            }
            return match;
        }

        public static InventoryItem GetNewItemByItemTypeID(int itemTypeID)
        {
            return GetNewItemByItemType((InventoryItemType)itemTypeID);
        }

        /// <summary>
        /// The class named by an XML item's "type" attribute; a plain data item without one.
        /// </summary>
        public static InventoryItem GetNewItemByItemTypeString(string typeString)
        {
            Initialize();
            if (!string.IsNullOrEmpty(typeString))
            {
                // Takes the text after the last dot, or the whole string when there is none:
                // "SignsOfLife.Entities.Items.MaterialGrinder" gives "MaterialGrinder".
                string className = typeString.Substring(typeString.LastIndexOf('.') + 1);
                ConstructorInfo constructor;
                if (_constructorByClassName.TryGetValue(className, out constructor))
                {
                    InventoryItem item = Construct(constructor);
                    if (item != null)
                    {
                        return item;
                    }
                }
                // Also logged when the class is known but its constructor threw.
                Logger.WriteLine("Unknown item type string: " + typeString);
            }
            // Null or empty strings, unknown names and failed constructors all fall back to a
            // plain data item.
            return new LoadedInventoryItem();
        }

        /// <summary>
        /// "mod.identifier" ids map to the hash that PostJSONInitialization gives the item; an
        /// enum member name maps to that member.
        /// </summary>
        public static InventoryItemType GetNewInventoryItemTypeByUUID(string uuid)
        {
            if (string.IsNullOrWhiteSpace(uuid))
            {
                return InventoryItemType.NoItem;
            }
            InventoryItemType namedType;
            // Only strings without a dot are tried as enum member names; this Enum.TryParse
            // overload is case-sensitive and also accepts a numeric string such as "12".
            if (uuid.IndexOf('.') < 0 && Enum.TryParse(uuid, out namedType))
            {
                return namedType;
            }
            string typeString = uuid;
            // Split at the first dot, so the identifier may itself contain dots.
            int dot = uuid.IndexOf('.');
            if (dot >= 0)
            {
                string modName = uuid.Substring(0, dot);
                string identifier = uuid.Substring(dot + 1);
                // Each part is cut to 32 characters before hashing, so ids that differ only past
                // that point map to the same type.
                typeString = modName.Substring(0, Math.Min(modName.Length, 32)) + "." + identifier.Substring(0, Math.Min(identifier.Length, 32));
            }
            // The hashed int is used directly as the type value, so it need not be a named enum
            // member.
            return (InventoryItemType)StringUtils.GetHashedIntFromString(typeString);
        }

        public static InventoryItem GetNewInventoryItemByUniqueIDString(string uniqueIDString)
        {
            InventoryItemType itemType = GetNewInventoryItemTypeByUUID(uniqueIDString);
            // Blank ids give no item.
            if (itemType == InventoryItemType.NoItem)
            {
                return null;
            }
            return GetNewItemByItemType(itemType);
        }

        public static string GetItemName(InventoryItemType itemType)
        {
            return ContentHandler.GetItemName(itemType);
        }

        public static string GetBlockItemName(int blockID)
        {
            TileData tileData = Config.GetTileConfigData(blockID);
            // Null when the block id has no tile config.
            return tileData != null ? tileData.Name : null;
        }

        /// <summary>
        /// Width and height of the item's sprite.
        /// </summary>
        public static IntPoint GetItemSize(InventoryItemType itemType)
        {
            Rectangle bounds = ContentHandler.GetItemSprite(itemType);
            return new IntPoint(bounds.Width, bounds.Height);
        }

        /// <summary>
        /// An item goes out as its type id followed by its own data; an empty slot is a lone 0.
        /// </summary>
        public static void NetworkSerializeInventoryItem(BinaryWriter outmsg, InventoryItem item)
        {
            if (item == null)
            {
                // An item whose type value is 0 would be read back as an empty slot.
                outmsg.Write(0);
                return;
            }
            outmsg.Write((int)item.NewInventoryItemType);
            // The item data follows with no length prefix, so the reader must know the class to
            // consume it.
            item.NetworkSerialize(outmsg);
        }

        public static InventoryItem NetworkDeSerializeInventoryItem(BinaryReader inmsg)
        {
            int itemTypeID = inmsg.ReadInt32();
            if (itemTypeID == 0)
            {
                return null;
            }
            InventoryItem item = GetNewItemByItemTypeID(itemTypeID);
            if (item == null)
            {
                // Without the class, the length of its data is unknown and the rest of the message
                // can't be read, so the read throws instead of returning null.
                throw new InvalidDataException("Unknown item type in network data: " + itemTypeID);
            }
            item.NetworkDeserialize(inmsg);
            return item;
        }

        /// <summary>
        /// The XML attributes of an item, as stored in the ItemData column of the inventoryItems
        /// table.
        /// </summary>
        public static string GetItemXMLData(InventoryItem item)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Fragment mode with no declaration yields just the one element, in the form
            // XElement.Parse reads in DeSerializeInventoryItemDB.
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
            using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, settings))
            {
                xmlWriter.WriteStartElement("inventoryItem");
                xmlWriter.WriteStartAttribute("NewInventoryItemType");
                // The type is written as the first attribute; the item's own attributes follow it.
                xmlWriter.WriteString("" + (int)item.NewInventoryItemType);
                xmlWriter.WriteEndAttribute();
                item.WriteXMLAttributes(xmlWriter);
                xmlWriter.WriteEndElement();
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// One row of the inventoryItems table: NewInventoryItemType, ItemData (see GetItemXMLData),
        /// ItemId and CustomName.
        /// </summary>
        public static InventoryItem DeSerializeInventoryItemDB(SqliteDataReader reader)
        {
            // The type comes from its own column; the attribute of the same name inside ItemData
            // is not used for this.
            int itemTypeID = Convert.ToInt32(reader["NewInventoryItemType"]);
            InventoryItem item = GetNewItemByItemTypeID(itemTypeID);
            if (item == null)
            {
                // Unknown types give null here rather than throwing, unlike the network reader.
                return null;
            }
            object itemData = reader["ItemData"];
            // Null or DBNull ItemData leaves the item with its constructor defaults.
            if (itemData != null && itemData != DBNull.Value)
            {
                item.ReadXMLAttributes(XElement.Parse(Convert.ToString(itemData)));
            }
            // ItemId and CustomName are optional: a missing column or a NULL value keeps the
            // item's own value.
            int ordinal = TryGetOrdinal(reader, "ItemId");
            if (ordinal >= 0 && !reader.IsDBNull(ordinal))
            {
                // Read as a 64-bit integer and cast down to uint.
                item.ItemID = (uint)reader.GetInt64(ordinal);
            }
            ordinal = TryGetOrdinal(reader, "CustomName");
            if (ordinal >= 0 && !reader.IsDBNull(ordinal))
            {
                item.Name = reader.GetString(ordinal);
            }
            return item;
        }

        static int TryGetOrdinal(SqliteDataReader reader, string column)
        {
            // Linear, case-insensitive search of the result columns; gives -1 when the column is
            // absent.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), column, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
