/*
 * Runs the host end of a Steam peer-to-peer session. Start registers Steam callbacks that accept
 * incoming sessions and drop peers whose session fails. Update, called per frame, throttles
 * creature position broadcasts and then drains each channel's receive queue into HandlePacket.
 * HandlePacket dispatches on the leading type byte: it answers discovery requests from anyone,
 * admits joiners into _peers, and applies any other packet from an admitted peer through
 * SteamNetworkClient.HandlePacket before relaying it. Outgoing world changes go through
 * BuildPacket and SendToPeers, which check HasPeers first, so their payload writers cost nothing
 * when no one is connected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Flora;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Steam;
using SignsOfLife.Tiles;
using Steamworks;

namespace SignsOfLife.Network
{
    /// <summary>
    /// Host side of co-op: keeps the joined peers, answers their join and world requests, applies
    /// and relays their player packets, and sends world changes to them. Every packet is one byte
    /// of SteamPacketType followed by its payload. Without Steam or without peers nothing is sent.
    /// </summary>
    internal static class SteamNetworkServer
    {
        /// <summary>
        /// Starting size of the shared receive buffer, 1024 * 1024 = 1,048,576 bytes. Update
        /// replaces the buffer with a larger one if a bigger packet is waiting.
        /// </summary>
        public const int MAX_PACKET_SIZE = 1024 * 1024;
        
        /// <summary>
        /// Throttle for creature position broadcasts. At about 60 frames per second each frame adds
        /// 16 ms, so the threshold is first reached on the seventh frame (112 ms).
        /// </summary>
        private const int LIVING_ENTITY_UPDATE_MS = 100;

        /// <summary>
        /// Set by Start so that a second call does not register the Steam callbacks again.
        /// </summary>
        private static bool _started;
        /// <summary>
        /// Milliseconds gathered since the last creature broadcast. SendLivingEntityUpdates resets
        /// it to zero once it reaches LIVING_ENTITY_UPDATE_MS.
        /// </summary>
        private static int _livingEntityUpdateTimeMS;
        /// <summary>
        /// Steam IDs admitted by HandlePlayerJoin and dropped by RemovePeer. Membership decides who
        /// gets initial info and chunk data, and whose player packets are applied and relayed.
        /// </summary>
        private static List<CSteamID> _peers = new List<CSteamID>();
        /// <summary>
        /// Reused for every read. Each packet is then copied into its own exact-length array, so a
        /// later read cannot overwrite bytes that are still being relayed.
        /// </summary>
        private static byte[] _receiveBuffer = new byte[MAX_PACKET_SIZE];
        /// <summary>
        /// The Callback objects are kept in static fields so the registrations stay referenced
        /// while the server exists.
        /// </summary>
        private static Callback<P2PSessionRequest_t> _sessionRequestCallback;
        private static Callback<P2PSessionConnectFail_t> _sessionConnectFailCallback;

        public static bool Started
        {
            get { return _started; }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that changes it changes the
        /// server's peer set.
        /// </summary>
        public static List<CSteamID> Peers
        {
            get { return _peers; }
        }

        /// <summary>
        /// True only on a host that has at least one joined peer to send to.
        /// </summary>
        public static bool HasPeers
        {
            // Each broadcast method checks this first. A client, or a host with nobody joined,
            // therefore builds and sends nothing.
            get { return _started && NetworkUtils.IsHost && _peers.Count > 0; }
        }

        public static void Start()
        {
            // Repeated calls return here, so callbacks are created only once.
            if (_started)
                return;
            _started = true;
            _sessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
            _sessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);
        }

        /// <summary>
        /// Tells every peer the session is over and forgets them.
        /// </summary>
        public static void Stop()
        {
            if (HasPeers)
            {
                // This goes out before the removal loop. Once RemovePeer has emptied _peers,
                // HasPeers would be false and nothing would be sent.
                SendToPeers(SteamPacketType.SERVER_DISCONNECT, null, SteamPacketChannel.DEFAULT, EP2PSend.k_EP2PSendReliable, CSteamID.Nil);
            }
            // Iterates a copy because RemovePeer removes from _peers. Enumerating the list itself
            // while it changes would throw.
            foreach (CSteamID peer in _peers.ToArray())
            {
                RemovePeer(peer);
            }
        }

        private static void OnP2PSessionRequest(P2PSessionRequest_t request)
        {
            // Anyone may open a session to the host while multiplayer is on; the join packet then
            // decides whether they play.
            if (NetworkUtils.IsHost && Settings.AllowMultiplayer == 1)
            {
                // Accepting only opens the channel. The sender is not in _peers until a
                // PLAYER_JOIN passes HandlePlayerJoin.
                SteamNetworking.AcceptP2PSessionWithUser(request.m_steamIDRemote);
            }
        }

        private static void OnP2PSessionConnectFail(P2PSessionConnectFail_t failure)
        {
            // A failure for an ID that never joined, such as a session that only asked for a
            // listing, is ignored.
            if (_peers.Contains(failure.m_steamIDRemote))
            {
                Logger.WriteLine("P2P session to " + failure.m_steamIDRemote + " failed: " + failure.m_eP2PSessionError);
                RemovePeer(failure.m_steamIDRemote);
            }
        }

        public static void Update(GameTime gameTime)
        {
            // Outside hosting, nothing is read here, so a client's queued packets are left for
            // other code.
            if (!_started || !NetworkUtils.IsHost)
                return;

            // Creature positions go out before this frame's incoming packets are processed.
            if (HasPeers)
                SendLivingEntityUpdates(gameTime);

            // Visits every declared channel value. Each channel's queue is read until it is empty
            // or a read fails.
            foreach (SteamPacketChannel channel in Enum.GetValues(typeof(SteamPacketChannel)))
            {
                uint size;
                while (SteamNetworking.IsP2PPacketAvailable(out size, (int)channel))
                {
                    // For example, a 2 MiB packet replaces the 1 MiB buffer with a 2 MiB one, and
                    // the larger buffer is kept for later reads.
                    if (size > _receiveBuffer.Length)
                        _receiveBuffer = new byte[size];
                    uint read;
                    CSteamID sender;
                    // A failed read leaves this channel. Any packets still queued on it are tried
                    // again next frame.
                    if (!SteamNetworking.ReadP2PPacket(_receiveBuffer, size, out read, out sender, (int)channel))
                        break;
                    // Copying exactly `read` bytes makes data.Length match the packet, and lets
                    // the default branch relay `data` as is.
                    byte[] data = new byte[read];
                    Buffer.BlockCopy(_receiveBuffer, 0, data, 0, (int)read);
                    // A malformed payload, such as one too short for its reads, is logged and
                    // skipped, and the loop moves on to the next packet.
                    try
                    {
                        HandlePacket(sender, data);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine("Bad packet from " + sender + ": " + e);
                    }
                }
            }
        }

        private static void HandlePacket(CSteamID sender, byte[] data)
        {
            // An empty packet has no type byte, so it is dropped.
            if (data.Length == 0)
                return;
            SteamPacketType packetType = (SteamPacketType)data[0];
            // The stream starts after the type byte, so the reader sees only the payload. A
            // CHUNK_REQUEST, for example, is 9 bytes: the type byte and two Int32 values.
            using (MemoryStream stream = new MemoryStream(data, 1, data.Length - 1))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                switch (packetType)
                {
                    // This case and the listing case answer any sender, joined or not. Both
                    // replies go on the AUTH channel.
                    case SteamPacketType.REQUEST_SERVER_HOST_STEAMID:
                        SendTo(sender, BuildPacket(SteamPacketType.SERVER_HOST_STEAMID, w => w.Write((ulong)NetworkUtils.MySteamID)), SteamPacketChannel.AUTH, EP2PSend.k_EP2PSendReliable);
                        break;
                    case SteamPacketType.SERVER_LISTING_INFO_REQUEST:
                        SendTo(sender, BuildPacket(SteamPacketType.SERVER_LISTING_INFO_RESPONSE, w =>
                        {
                            w.Write(SpaceGame.SERVER_VERSION_STRING);
                            // Falls back to "" when there is no map or no name, because
                            // BinaryWriter.Write(string) throws on null.
                            w.Write(SpaceGame._map != null ? SpaceGame._map.Name ?? "" : "");
                            w.Write(NetworkUtils.GetPlayers().Count);
                        }), SteamPacketChannel.AUTH, EP2PSend.k_EP2PSendReliable);
                        break;
                    case SteamPacketType.PLAYER_JOIN:
                        HandlePlayerJoin(sender, reader);
                        break;
                    case SteamPacketType.INITIAL_INFO_REQUEST:
                        // Only admitted peers get the world. Other senders get no reply.
                        if (_peers.Contains(sender))
                            SendInitialInfo(sender);
                        break;
                    // Any sender reaches this case, but SendChunkData drops targets that are not
                    // in _peers. A chunk the map does not return is also skipped.
                    case SteamPacketType.CHUNK_REQUEST:
                        {
                            int chunkX = reader.ReadInt32();
                            int chunkY = reader.ReadInt32();
                            Chunk chunk = SpaceGame._map != null ? SpaceGame._map.GetChunk(chunkX, chunkY) : null;
                            if (chunk != null)
                                SendChunkData(sender, chunk);
                        }
                        break;
                    case SteamPacketType.PLAYER_LEAVE:
                        RemovePeer(sender);
                        break;
                    case SteamPacketType.ITEM_DATA:
                        {
                            // A client spawned an item: the host gives it IDs and shares it.
                            InventoryItem item = InventoryItemHandler.NetworkDeSerializeInventoryItem(reader);
                            // A null item, or a host with no map, drops the packet without a
                            // reply.
                            if (item != null && SpaceGame._map != null)
                                SpaceGame._map.ServerOnlyAddItem(item);
                        }
                        break;
                    case SteamPacketType.PLAYER_REQUEST_TELEPORT:
                        {
                            // Payload is a ulong Steam ID and two floats. The player is looked up
                            // by the ID in the payload, not by the sender, and every field is read
                            // before the null check.
                            PlayerEntity player = NetworkUtils.GetPlayer(new CSteamID(reader.ReadUInt64()));
                            Vector2 location = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                            if (player != null)
                                TeleportPlayer(player, location);
                        }
                        break;
                    case SteamPacketType.PLAYER_REQUEST_HOMEWARD:
                        {
                            // Payload is a ulong Steam ID, an Int32 living-entity ID, and 16 Guid
                            // bytes.
                            PlayerEntity player = NetworkUtils.GetPlayer(new CSteamID(reader.ReadUInt64()));
                            int livingEntityID = reader.ReadInt32();
                            Guid lastXenolithGuid = new Guid(reader.ReadBytes(16));
                            if (player != null)
                                SendHomeward(player, livingEntityID, lastXenolithGuid);
                        }
                        break;
                    default:
                        // Any other type from a sender outside _peers is dropped without a reply.
                        if (!_peers.Contains(sender))
                            return;
                        // Player packets are applied here and passed on to the other peers
                        // unchanged; the acting player's Steam ID travels in the payload.
                        if (SteamNetworkClient.HandlePacket(packetType, reader, stream))
                        {
                            // A lost PLAYER_SPATIAL_AND_INPUT_STATE is not resent. Every other
                            // relayed type goes reliable.
                            EP2PSend sendType = packetType == SteamPacketType.PLAYER_SPATIAL_AND_INPUT_STATE ? EP2PSend.k_EP2PSendUnreliable : EP2PSend.k_EP2PSendReliable;
                            foreach (CSteamID peer in _peers)
                            {
                                if (peer != sender)
                                    SendTo(peer, data, GetChannel(packetType), sendType);
                            }
                        }
                        break;
                }
            }
        }

        private static void HandlePlayerJoin(CSteamID sender, BinaryReader reader)
        {
            // The version is the first payload field and is checked before anything else. A
            // mismatch is answered with the host's own version string.
            string version = reader.ReadString();
            if (version != SpaceGame.SERVER_VERSION_STRING)
            {
                SendTo(sender, BuildPacket(SteamPacketType.VERSION_PROBLEM, w => w.Write(SpaceGame.SERVER_VERSION_STRING)), SteamPacketChannel.AUTH, EP2PSend.k_EP2PSendReliable);
                return;
            }
            // Refused when multiplayer is off, when there is no map, or when there is no host
            // player. The host player is needed below as the spawn point.
            if (Settings.AllowMultiplayer != 1 || SpaceGame._map == null || SpaceGame._playerEntity == null)
            {
                SendTo(sender, BuildPacket(SteamPacketType.PLAYER_JOIN_DENIED, w => w.Write("The host is not accepting players.")), SteamPacketChannel.AUTH, EP2PSend.k_EP2PSendReliable);
                return;
            }
            // A repeated join from an admitted peer returns before the player payload is read, and
            // no reply is sent.
            if (_peers.Contains(sender))
                return;

            // Order matters: the player is registered, added to the map and added to _peers before
            // the acceptance is sent. A following INITIAL_INFO_REQUEST then passes the _peers
            // check in HandlePacket.
            PlayerEntity player = PlayerEntity.NetworkDeserializePlayer(reader);
            // A joining player starts beside the host.
            player.X = SpaceGame._playerEntity.X;
            player.Y = SpaceGame._playerEntity.Y;
            NetworkUtils.AddPlayer(player, sender);
            SpaceGame._map.AddPlayer(player);
            _peers.Add(sender);
            Logger.Echo("Player: " + SteamFriends.GetFriendPersonaName(sender) + " joined.");

            SendTo(sender, BuildPacket(SteamPacketType.PLAYER_JOIN_ACCEPTED, w => w.Write(Settings.AllowCheats)), SteamPacketChannel.AUTH, EP2PSend.k_EP2PSendReliable);
            // Other peers learn of the newcomer. The joiner is excluded because it receives the
            // player list through SendInitialInfo.
            SendToPeers(SteamPacketType.PLAYER_JOIN, w => WritePlayer(w, player), SteamPacketChannel.INITIAL_INFO, EP2PSend.k_EP2PSendReliable, sender);
        }

        private static void WritePlayer(BinaryWriter w, PlayerEntity player)
        {
            // The Steam ID comes before the serialized body so the receiver can match the player
            // before reading the rest.
            w.Write((ulong)player.SteamID);
            player.NetworkSerializePlayer(w);
        }

        /// <summary>
        /// The world a joining client needs: the map, every other player, the chunks around the
        /// host, the sky and the host's settings, then FINISHED_INITIAL_INFO.
        /// </summary>
        private static void SendInitialInfo(CSteamID peer)
        {
            Map map = SpaceGame._map;
            // Map fields in a fixed order, ending with the 16 bytes of the map Guid. The receiver
            // must read them in the same order.
            SendTo(peer, BuildPacket(SteamPacketType.MAP_INFO, w =>
            {
                w.Write(map.Name ?? "");
                w.Write(map.UniverseName ?? "");
                w.Write(map.Seed);
                w.Write(map.NumChunksWidth);
                w.Write(map.NumChunksHeight);
                w.Write(map.TimeMS);
                w.Write(map.MapGuid.ToByteArray());
            }), SteamPacketChannel.INITIAL_INFO, EP2PSend.k_EP2PSendReliable);

            // One PLAYER_INITIAL_INFO packet per player that NetworkUtils returns.
            foreach (PlayerEntity player in NetworkUtils.GetPlayers())
            {
                SendTo(peer, BuildPacket(SteamPacketType.PLAYER_INITIAL_INFO, w => WritePlayer(w, player)), SteamPacketChannel.INITIAL_INFO, EP2PSend.k_EP2PSendReliable);
            }

            PlayerEntity joined = NetworkUtils.GetPlayer(peer);
            // The joiner was placed at the host's position on join, so in practice the chunks sent
            // are those around the host. The host's own centre is used if the lookup fails.
            Vector2 center = joined != null ? joined.CurGlobalCenter : SpaceGame._playerEntity.CurGlobalCenter;
            SendChunksAround(peer, map, center);

            if (map.ParallaxMap != null)
            {
                // A null serialization is sent as "", because BinaryWriter.Write(string) throws on
                // null.
                SendTo(peer, BuildPacket(SteamPacketType.CELESTIAL_OBJECT_DATA, w => w.Write(map.ParallaxMap.SerializeCelestialObjects() ?? "")), SteamPacketChannel.INITIAL_INFO, EP2PSend.k_EP2PSendReliable);
            }
            SendTo(peer, BuildPacket(SteamPacketType.MULTIPLAYER_SETTINGS, w => w.Write(Settings.AllowCheats)), SteamPacketChannel.INITIAL_INFO, EP2PSend.k_EP2PSendReliable);
            SendTo(peer, BuildPacket(SteamPacketType.FINISHED_INITIAL_INFO, null), SteamPacketChannel.INITIAL_INFO, EP2PSend.k_EP2PSendReliable);
        }

        /// <summary>
        /// Resolves a client's homeward bolt as the host does its own: the nearest valid totem,
        /// else the player's last xenolith, else the closest one.
        /// </summary>
        private static void SendHomeward(PlayerEntity player, int livingEntityID, Guid lastXenolithGuid)
        {
            // The target is the requesting player unless the ID names a registered living entity.
            // In that case that entity is moved instead.
            LivingEntity target = player;
            LivingEntity livingEntity;
            if (LivingEntity._livingEntityByID.TryGetValue(livingEntityID, out livingEntity))
                target = livingEntity;

            Vector2 teleportArea;
            XenoidTotem totem = player.GetNearestValidHomewardTotem();
            if (totem != null)
            {
                // Centres the target horizontally on the totem and lines up their bottoms. For
                // example, a totem with X 100 and Width 40 and a target 20 wide gives X = 100 + 20
                // - 10 = 110.
                teleportArea = new Vector2(totem.X + totem.Width / 2 - target.Width / 2, totem.Y + totem.Height - target.Height);
            }
            else
            {
                SP_Xenolith xenolith = null;
                // Scans every static prefab without stopping early, so if several match the Guid,
                // the last one found wins.
                foreach (StaticPrefab staticPrefab in StaticPrefab._staticPrefabByIDDict.Values)
                {
                    if (staticPrefab is SP_Xenolith && staticPrefab.Guid == lastXenolithGuid)
                        xenolith = (SP_Xenolith)staticPrefab;
                }
                if (xenolith == null)
                    xenolith = player.GetClosestXenolith();
                // With no xenolith at all, nothing moves and no reply is sent.
                if (xenolith == null)
                    return;
                teleportArea = xenolith.GlobalCenter;
            }

            // Players go through TeleportPlayer, so chunks and a teleport packet follow. Other
            // entities are only moved and have _important set.
            if (target is PlayerEntity)
            {
                TeleportPlayer((PlayerEntity)target, teleportArea);
            }
            else
            {
                player._map.Teleport(target, teleportArea);
                target._important = true;
            }
        }

        private static void TeleportPlayer(PlayerEntity player, Vector2 location)
        {
            // Moves the player first, then sends the destination chunks to that player's own peer,
            // then tells all peers. For the host's own player, SendChunkData sends nothing because
            // the host is not in _peers.
            player._map.Teleport(player, location);
            SendChunksAround(player.SteamID, player._map, location);
            SendPlayerTeleportToPeers(player, location);
        }

        private static void SendChunksAround(CSteamID peer, Map map, Vector2 location)
        {
            // If no chunk is found at the location, nothing is sent.
            Chunk center = map.GetChunkAtPoint(location);
            if (center == null)
                return;
            foreach (Chunk chunk in center.GetChunkAndSurroundingChunks())
            {
                SendChunkData(peer, chunk);
            }
        }

        public static void RemovePeer(CSteamID peer)
        {
            // The peer is removed first. The PLAYER_LEAVE broadcast below therefore skips it, and
            // if it was the last peer, HasPeers is false and nothing is broadcast.
            _peers.Remove(peer);
            PlayerEntity player = NetworkUtils.GetPlayer(peer);
            // A session that never joined has no player here, but it still reaches
            // CloseP2PSessionWithUser.
            if (player != null)
            {
                if (player._map != null)
                    player._map.RemovePlayer(player);
                NetworkUtils.RemovePlayer(peer);
                Logger.Echo("Player: " + SteamFriends.GetFriendPersonaName(peer) + " left.");
                SendToPeers(SteamPacketType.PLAYER_LEAVE, w => w.Write((ulong)peer), SteamPacketChannel.DEFAULT, EP2PSend.k_EP2PSendReliable, peer);
            }
            SteamNetworking.CloseP2PSessionWithUser(peer);
        }

        #region Packet plumbing

        /// <summary>
        /// Byte 0 is the type, followed by whatever writePayload writes. A null writer gives a
        /// 1-byte packet; SET_MAP_POWERED with true gives 2 bytes.
        /// </summary>
        public static byte[] BuildPacket(SteamPacketType packetType, Action<BinaryWriter> writePayload)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write((byte)packetType);
                    if (writePayload != null)
                        writePayload(writer);
                    writer.Flush();
                }
                // ToArray is called after the writer is disposed, which also closes the stream.
                // MemoryStream.ToArray still works on a closed stream.
                return stream.ToArray();
            }
        }

        public static void SendTo(CSteamID target, byte[] data, SteamPacketChannel channel, EP2PSend sendType)
        {
            // Skipped when Steam is not initialized, or when the target is this machine's own ID.
            if (!SteamHandler.Initialized || target == NetworkUtils.MySteamID)
                return;
            if (!SteamNetworking.SendP2PPacket(target, data, (uint)data.Length, sendType, (int)channel))
            {
                // A failed send is logged using the type read from byte 0, and it is not retried.
                Logger.WriteLine("Failed to send " + (SteamPacketType)data[0] + " to " + target);
            }
        }

        /// <summary>
        /// Builds the packet once and sends it to every peer except one (Nil for none). The payload
        /// writer runs only when there is someone to send to.
        /// </summary>
        public static void SendToPeers(SteamPacketType packetType, Action<BinaryWriter> writePayload, SteamPacketChannel channel, EP2PSend sendType, CSteamID except)
        {
            if (!HasPeers)
                return;
            // Built once; every recipient gets the same array.
            byte[] data = BuildPacket(packetType, writePayload);
            foreach (CSteamID peer in _peers.ToArray())
            {
                if (peer != except)
                    SendTo(peer, data, channel, sendType);
            }
        }

        private static void SendToPeers(SteamPacketType packetType, Action<BinaryWriter> writePayload)
        {
            // Picks the channel from GetChannel, sends reliably, and excludes no one.
            SendToPeers(packetType, writePayload, GetChannel(packetType), EP2PSend.k_EP2PSendReliable, CSteamID.Nil);
        }

        public static SteamPacketChannel GetChannel(SteamPacketType packetType)
        {
            switch (packetType)
            {
                case SteamPacketType.CHUNK_DATA:
                case SteamPacketType.CHUNK_REQUEST:
                    return SteamPacketChannel.CHUNK_DATA;
                case SteamPacketType.PLAYER_SPATIAL_AND_INPUT_STATE:
                case SteamPacketType.PLAYER_STATE:
                    return SteamPacketChannel.PLAYER_UPDATE;
                case SteamPacketType.TILE_CHANGE:
                case SteamPacketType.TILE_PROPERTY:
                    return SteamPacketChannel.TILE_CHANGE;
                case SteamPacketType.ITEM_AMOUNT:
                case SteamPacketType.ITEM_POSITIONS:
                case SteamPacketType.RECENTLY_MOVED_ITEMS:
                case SteamPacketType.ITEM_ACTION:
                case SteamPacketType.ITEM_DATA:
                    return SteamPacketChannel.ITEM_STATE;
            }
            // This relies on enum declaration order. Any type whose numeric value lies between
            // LIVING_ENTITY_SPATIAL_STATE and LIVING_ENTITY_BONE_CHANGE uses the LIVING_ENTITY
            // channel, so a member inserted into that range changes channel too.
            if (packetType >= SteamPacketType.LIVING_ENTITY_SPATIAL_STATE && packetType <= SteamPacketType.LIVING_ENTITY_BONE_CHANGE)
                return SteamPacketChannel.LIVING_ENTITY;
            return SteamPacketChannel.DEFAULT;
        }

        #endregion

        #region Host to peers

        public static void SendChunkData(CSteamID target, Chunk chunk)
        {
            // Sends only to admitted peers. Requests from non-peers, and chunks for the host's own
            // player, stop here.
            if (!HasPeers || chunk == null || !_peers.Contains(target))
                return;
            SendTo(target, BuildPacket(SteamPacketType.CHUNK_DATA, w =>
            {
                // Chunk coordinates come first so the receiver knows where to place the encoded
                // chunk.
                w.Write(chunk.X);
                w.Write(chunk.Y);
                chunk.NetworkEncode(w);
            }), SteamPacketChannel.CHUNK_DATA, EP2PSend.k_EP2PSendReliable);
        }

        public static void SendNewItemToPeers(InventoryItem item)
        {
            SendToPeers(SteamPacketType.ITEM_DATA, w => InventoryItemHandler.NetworkSerializeInventoryItem(w, item));
        }

        public static void SendItemAmountToPeers(PlayerEntity fromPlayer, InventoryItem item)
        {
            SendToPeers(SteamPacketType.ITEM_AMOUNT, w =>
            {
                w.Write(item.InventoryItemGuid.ToByteArray());
                w.Write(item.Amount);
            });
        }

        public static void SendItemActionToPeers(PlayerEntity fromPlayer, InventoryItem item, ItemAction itemAction, Vector2 additionalVector, int additionalInt)
        {
            SendToPeers(SteamPacketType.ITEM_ACTION, w => SteamNetworkClient.WriteItemAction(w, fromPlayer, item, itemAction, additionalVector, additionalInt));
        }

        public static void SendPlayerPickedUpItemToPeers(PlayerEntity playerEntity, InventoryItem item)
        {
            SendToPeers(SteamPacketType.PLAYER_PICKED_UP_ITEM, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                w.Write(item.InventoryItemGuid.ToByteArray());
            });
        }

        public static void SendRecentlyMovedItemsToPeers(Chunk chunk, List<InventoryItem> items)
        {
            SendToPeers(SteamPacketType.RECENTLY_MOVED_ITEMS, w =>
            {
                // Count prefix, then five fields for each item: ID, X, Y, VelX, VelY.
                w.Write(items.Count);
                foreach (InventoryItem item in items)
                {
                    w.Write(item.ItemID);
                    w.Write(item.X);
                    w.Write(item.Y);
                    w.Write(item.VelX);
                    w.Write(item.VelY);
                }
            });
        }

        public static void SendItemPositionsToPeers(Chunk chunk)
        {
            SendToPeers(SteamPacketType.ITEM_POSITIONS, w =>
            {
                // Encoding runs inside the writer, so it happens only when SendToPeers has a peer
                // to send to.
                byte[] positions = chunk.NetworkEncodeItemsSpatialState();
                w.Write(chunk.X);
                w.Write(chunk.Y);
                // The length is written first because BinaryWriter.Write(byte[]) writes raw bytes
                // with no length of its own.
                w.Write(positions.Length);
                w.Write(positions);
            }, SteamPacketChannel.ITEM_STATE, EP2PSend.k_EP2PSendUnreliable, CSteamID.Nil);
        }

        public static void SendItemAttachedToSpriteEntity(InventoryItem item, SpriteAnimatedDynamicEntity entity, Vector2 diffPos, float diffAngle)
        {
            // Only living entities can be referenced, by LivingEntityID. Any other entity, or a
            // null item, sends nothing.
            LivingEntity livingEntity = entity as LivingEntity;
            if (item == null || livingEntity == null)
                return;
            SendToPeers(SteamPacketType.ITEM_ATTACHED_TO_SPRITE_ENTITY, w =>
            {
                w.Write(item.InventoryItemGuid.ToByteArray());
                w.Write(livingEntity.LivingEntityID);
                w.Write(diffPos.X);
                w.Write(diffPos.Y);
                w.Write(diffAngle);
            });
        }

        public static void SendDepositHealthToPeers(InventoryItem deposit, int newHealth)
        {
            SendToPeers(SteamPacketType.DEPOSIT_HEALTH, w =>
            {
                w.Write(deposit.InventoryItemGuid.ToByteArray());
                w.Write(newHealth);
            });
        }

        public static void SendRefinerStartRecipeToPeers(InventoryItem refiner, SignsOfLife.UI.Containers.Container gump, int recipeID, bool burningFuel, float fuelRemaining, float curFuelMax)
        {
            SendToPeers(SteamPacketType.REFINER_START_RECIPE, w =>
            {
                w.Write(refiner.InventoryItemGuid.ToByteArray());
                w.Write(recipeID);
                w.Write(burningFuel);
                w.Write(fuelRemaining);
                w.Write(curFuelMax);
            });
        }

        public static void SendTileChangeToPeers(PlayerEntity fromPlayer, int tileX, int tileY, Tile tile, bool foreground)
        {
            SendToPeers(SteamPacketType.TILE_CHANGE, w =>
            {
                w.Write(tileX);
                w.Write(tileY);
                w.Write(foreground);
                // Tile fields in a fixed order, ending with the covering type narrowed to one
                // byte.
                w.Write(tile.TileID);
                w.Write(tile.Flipped);
                w.Write(tile.RotByte);
                w.Write(tile.Health);
                w.Write((byte)tile.CoveringType.GetValue());
            });
        }

        public static void SendTilePropertyToPeers(int tileX, int tileY, TileProperty tileProperty, int lifeTimeMS, float intensity)
        {
            SendToPeers(SteamPacketType.TILE_PROPERTY, w =>
            {
                w.Write(tileX);
                w.Write(tileY);
                // The property is narrowed to one byte, so its values must fit in 0 to 255.
                w.Write((byte)tileProperty);
                w.Write(lifeTimeMS);
                w.Write(intensity);
            });
        }

        public static void SendSetMapPoweredToPeers(bool powered)
        {
            SendToPeers(SteamPacketType.SET_MAP_POWERED, w => w.Write(powered));
        }

        public static void SendRemoveStaticPrefabToPeers(StaticPrefab staticPrefab)
        {
            SendToPeers(SteamPacketType.REMOVE_STATIC_PREFAB, w => w.Write(staticPrefab.ID));
        }

        public static void SendCelestialObjectDataToPeers()
        {
            Map map = SpaceGame._map;
            if (map == null || map.ParallaxMap == null)
                return;
            // Unreliable on the DEFAULT channel.
            SendToPeers(SteamPacketType.CELESTIAL_OBJECT_DATA, w => w.Write(map.ParallaxMap.SerializeCelestialObjects() ?? ""), SteamPacketChannel.DEFAULT, EP2PSend.k_EP2PSendUnreliable, CSteamID.Nil);
        }

        public static void SendBushToPeers(Bush bush)
        {
            // Peers rebuild the bushes of the chunk from the same XML the save uses.
            Chunk chunk = SpaceGame._map != null ? SpaceGame._map.GetChunkAtPoint(bush.BaseCenter) : null;
            // A bush whose BaseCenter is in no chunk, or a host with no map, sends nothing.
            if (chunk == null)
                return;
            SendToPeers(SteamPacketType.BUSH_DATA, w =>
            {
                byte[] bushes = chunk.NewSerializeBushes();
                w.Write(chunk.X);
                w.Write(chunk.Y);
                // Length prefix for the raw serialized bushes, as with the other byte arrays here.
                w.Write(bushes.Length);
                w.Write(bushes);
            });
        }

        public static void SendBushBreakToPeers(Bush bush)
        {
            SendToPeers(SteamPacketType.BUSH_BREAK, w => w.Write(bush.ID));
        }

        public static void SendFloraToPeers(SpriterPlant spriterPlant)
        {
            SendToPeers(SteamPacketType.FLORA_DATA, w => spriterPlant.NetworkSerialize(w));
        }

        public static void SendFloraRemoveToPeers(int floraID)
        {
            SendToPeers(SteamPacketType.FLORA_REMOVE, w => w.Write(floraID));
        }

        public static void SendFloraStateToPeers(int floraID, SpriterPlant.FloraState floraState)
        {
            SendToPeers(SteamPacketType.FLORA_STATE, w =>
            {
                w.Write(floraID);
                w.Write((byte)floraState);
            });
        }

        public static void SendFloraAnimation(int floraID, string animationName, float animationSpeed, bool transition, float transitionTime)
        {
            SendToPeers(SteamPacketType.FLORA_ANIMATION, w =>
            {
                w.Write(floraID);
                w.Write(animationName);
                w.Write(animationSpeed);
                w.Write(transition);
                w.Write(transitionTime);
            });
        }

        /// <summary>
        /// The plant's update block carries all its attachments, so peers rebuild the whole set.
        /// </summary>
        public static void SendFloraAttachedItemData(int floraID, AttachedItemData attachedItemData)
        {
            SpriterPlant plant;
            // An unknown flora ID sends nothing.
            if (!SpriterPlant._plantByIDDict.TryGetValue(floraID, out plant))
                return;
            SendToPeers(SteamPacketType.FLORA_ATTACHED_ITEM_DATA, w =>
            {
                w.Write(floraID);
                plant.NetworkSerializeUpdate(w);
            });
        }

        public static void SendFloraDetachDynamicEntity(int floraID, InventoryItem item)
        {
            if (item == null)
                return;
            SendToPeers(SteamPacketType.FLORA_DETACH_DYNAMIC_ENTITY, w =>
            {
                w.Write(floraID);
                w.Write(item.InventoryItemGuid.ToByteArray());
            });
        }

        public static void SendFloraUpdatesToPeers(Chunk chunk)
        {
            SendToPeers(SteamPacketType.FLORA_UPDATE, w =>
            {
                // Scans every plant on each call and keeps those whose CurChunk is this chunk. The
                // count is written before the list.
                List<SpriterPlant> plants = new List<SpriterPlant>();
                foreach (SpriterPlant plant in SpriterPlant._plantByIDDict.Values)
                {
                    if (plant.CurChunk == chunk)
                        plants.Add(plant);
                }
                w.Write(plants.Count);
                foreach (SpriterPlant plant in plants)
                {
                    w.Write(plant.ID);
                    plant.NetworkSerializeUpdate(w);
                }
            }, SteamPacketChannel.DEFAULT, EP2PSend.k_EP2PSendUnreliable, CSteamID.Nil);
        }

        public static void SendProjectileFromCreature(Projectile projectile, bool top)
        {
            LivingEntity owner = projectile.Owner as LivingEntity;
            SendToPeers(SteamPacketType.PROJECTILE_FROM_CREATURE, w =>
            {
                // -1 is written when the projectile's owner is not a living entity.
                w.Write(owner != null ? owner.LivingEntityID : -1);
                w.Write(top);
                w.Write(projectile.X);
                w.Write(projectile.Y);
                w.Write(projectile.VelX);
                w.Write(projectile.VelY);
            });
        }

        public static void SendAdditionalLivingEntityDataToPeers(LivingEntity livingEntity, AdditionalLivingEntityAction action, byte[] data)
        {
            SendToPeers(SteamPacketType.ADDITIONAL_LIVING_ENTITY_DATA, w =>
            {
                w.Write(livingEntity.LivingEntityID);
                w.Write((byte)action);
                // Length prefix, so the receiver knows how many raw bytes follow.
                w.Write(data.Length);
                w.Write(data);
            });
        }

        public static void SendStaticPrefabDataToPeers(StaticPrefab staticPrefab)
        {
            SendToPeers(SteamPacketType.STATIC_PREFAB_DATA, w =>
            {
                w.Write(staticPrefab.ID);
                staticPrefab.NetworkSerialize(w);
            });
        }

        public static void SendLivingEntitySpatialStateToPeers(LivingEntity livingEntity)
        {
            SendToPeers(SteamPacketType.LIVING_ENTITY_SPATIAL_STATE, w =>
            {
                w.Write(livingEntity.LivingEntityID);
                livingEntity.NetworkSerializeSpatialState(w);
            }, SteamPacketChannel.LIVING_ENTITY, EP2PSend.k_EP2PSendUnreliable, CSteamID.Nil);
        }

        public static void SendLivingEntityActionToPeers(LivingEntity livingEntity)
        {
            SendToPeers(SteamPacketType.LIVING_ENTITY_ACTION, w =>
            {
                w.Write(livingEntity.LivingEntityID);
                livingEntity.NetworkSerializeCurrentAction(w);
            });
        }

        /// <summary>
        /// Creatures in the active chunks are kept in place on the peers.
        /// </summary>
        private static void SendLivingEntityUpdates(GameTime gameTime)
        {
            // The elapsed time is truncated to whole milliseconds, so a 16.67 ms frame adds 16.
            _livingEntityUpdateTimeMS += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_livingEntityUpdateTimeMS < LIVING_ENTITY_UPDATE_MS || SpaceGame._map == null)
                return;
            // The counter is reset to zero rather than reduced by the threshold, so any overshoot
            // (12 ms at 112) is dropped.
            _livingEntityUpdateTimeMS = 0;
            List<Chunk> activeChunks = SpaceGame._map.ActiveChunks;
            // Iterates a copy of the registry's values, so sends cannot disturb the dictionary's
            // enumeration.
            foreach (LivingEntity livingEntity in new List<LivingEntity>(LivingEntity._livingEntityByID.Values))
            {
                // Players are skipped, since their state travels in their own relayed packets.
                // Only entities whose current chunk is active are sent.
                if (!(livingEntity is PlayerEntity) && activeChunks.Contains(livingEntity.CurChunk))
                    SendLivingEntitySpatialStateToPeers(livingEntity);
            }
        }

        public static void SendPlayerTeleportToPeers(PlayerEntity playerEntity, Vector2 location)
        {
            SendToPeers(SteamPacketType.PLAYER_TELEPORT, w =>
            {
                // Player packets start with the player's ulong Steam ID so peers can find the
                // right player.
                w.Write((ulong)playerEntity.SteamID);
                w.Write(location.X);
                w.Write(location.Y);
            });
        }

        public static void SendPlayerHiddenToPeers(PlayerEntity playerEntity, bool hidden)
        {
            SendToPeers(SteamPacketType.PLAYER_HIDDEN, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                w.Write(hidden);
            });
        }

        public static void SendPlayerFinishedRespawnToPeers(PlayerEntity playerEntity)
        {
            SendToPeers(SteamPacketType.PLAYER_FINISH_RESPAWN, w => w.Write((ulong)playerEntity.SteamID));
        }

        public static void SendRemotePlayerRespawnAtLocationToPeers(PlayerEntity playerEntity, Vector2 location, bool respawnedAtXenolith)
        {
            SendToPeers(SteamPacketType.PLAYER_RESPAWN_AT_LOCATION, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                w.Write(location.X);
                w.Write(location.Y);
                // The flag follows the coordinates.
                w.Write(respawnedAtXenolith);
            });
        }

        public static void SendRemotePlayerRespawnAtPrefabToPeers(PlayerEntity playerEntity, StaticPrefab staticPrefab)
        {
            SendToPeers(SteamPacketType.PLAYER_RESPAWN_AT_PREFAB, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // Sends the prefab's ID along with the player's current position.
                w.Write(staticPrefab.ID);
                w.Write(playerEntity.X);
                w.Write(playerEntity.Y);
            });
        }

        #endregion
    }
}
