/*
 * Runs the client half of co-op over Steam P2P. Start registers the Steam callbacks,
 * RichPresenceJoinRequested sends the join request, and Update drains the packet channels each
 * frame, taking the first byte of each packet as its type and passing the rest to HandlePacket.
 * The join flags move in order: the host's PLAYER_JOIN_ACCEPTED sets JoinAccepted and asks for the
 * initial info, FINISHED_INITIAL_INFO sets ReceivedInitialInfo, and Disconnect clears both. The
 * fields each Send* method writes must be read back by its case in HandlePacket in the same order
 * and widths, many of them starting with the player's 64-bit Steam ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Flora;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Steam;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using Steamworks;

namespace SignsOfLife.Network
{
    /// <summary>
    /// The local player's side of co-op. Send* report what the local player did: a client sends
    /// them to the host, and the host passes them straight to its peers. Packets arriving from the
    /// host (or, on the host, player packets from peers) are applied through HandlePacket. Without
    /// Steam, or on a host without peers, nothing is built or sent, so single-player never waits.
    /// </summary>
    internal static class SteamNetworkClient
    {
        /// <summary>
        /// Set by the host through PLAYER_JOIN_ACCEPTED and MULTIPLAYER_SETTINGS, and reset to 0 by
        /// Disconnect.
        /// </summary>
        public static int AllowCheats = 0;

        /// <summary>
        /// Guards Start so the callbacks are registered once; Update does nothing until Start has
        /// run.
        /// </summary>
        private static bool _started;
        private static bool _joinAccepted;
        private static bool _receivedInitialInfo;
        /// <summary>
        /// Grows to fit the largest packet seen so far and is never shrunk. It is reused for every
        /// read.
        /// </summary>
        private static byte[] _receiveBuffer = new byte[SteamNetworkServer.MAX_PACKET_SIZE];
        /// <summary>
        /// The callback objects are held in static fields so they stay alive, and stay registered,
        /// for as long as the class does.
        /// </summary>
        private static Callback<GameRichPresenceJoinRequested_t> _richPresenceJoinRequestedCallback;
        private static Callback<P2PSessionRequest_t> _sessionRequestCallback;
        private static Callback<P2PSessionConnectFail_t> _sessionConnectFailCallback;

        public static bool JoinAccepted
        {
            get { return _joinAccepted; }
        }

        public static bool ReceivedInitialInfo
        {
            get { return _receivedInitialInfo; }
        }

        public static void Start()
        {
            if (_started)
                return;
            _started = true;
            // Each Steam event is routed to its handler below; the join request handler takes the
            // friend's ID and starts a join.
            _richPresenceJoinRequestedCallback = Callback<GameRichPresenceJoinRequested_t>.Create(OnGameRichPresenceJoinRequested);
            _sessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
            _sessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);
        }

        private static void OnGameRichPresenceJoinRequested(GameRichPresenceJoinRequested_t request)
        {
            RichPresenceJoinRequested(request.m_steamIDFriend);
        }

        private static void OnP2PSessionRequest(P2PSessionRequest_t request)
        {
            // A client only talks to its host.
            if (NetworkUtils.IsConnectedToRemoteServer && request.m_steamIDRemote == NetworkUtils.ServerSteamID)
            {
                // Session requests from anyone else, or any request while not connected to a
                // remote host, are left unanswered.
                SteamNetworking.AcceptP2PSessionWithUser(request.m_steamIDRemote);
            }
        }

        private static void OnP2PSessionConnectFail(P2PSessionConnectFail_t failure)
        {
            // Only the current host's connection failure counts. It disconnects without notifying
            // the host, since the host can no longer be reached.
            if (NetworkUtils.IsConnectedToRemoteServer && failure.m_steamIDRemote == NetworkUtils.ServerSteamID)
            {
                Logger.Echo("Lost the connection to the host.");
                Disconnect(false);
            }
        }

        /// <summary>
        /// Joins the friend's game: that friend becomes the server and is sent the local player.
        /// The host answers with PLAYER_JOIN_ACCEPTED, PLAYER_JOIN_DENIED or VERSION_PROBLEM.
        /// </summary>
        public static void RichPresenceJoinRequested(CSteamID hostSteamID)
        {
            // Joining is ignored without Steam, for an invalid ID, or for the local user.
            if (!SteamHandler.Initialized || !hostSteamID.IsValid() || hostSteamID == NetworkUtils.MySteamID)
                return;
            // The local player must exist because it is serialized into the join packet below.
            if (SpaceGame._playerEntity == null)
            {
                Logger.Echo("Load a character before joining a game.");
                return;
            }
            // Leaves any current host, telling it, and stops the local server, so this game acts
            // only as a client from here on.
            if (NetworkUtils.IsConnectedToRemoteServer)
                Disconnect(true);
            SteamNetworkServer.Stop();

            // Both flags are cleared so Send stays silent and ReceivedInitialInfo stays false
            // until the new host answers.
            _joinAccepted = false;
            _receivedInitialInfo = false;
            // The server ID is set before sending, so SendToHostDirect addresses the new host and
            // Update accepts packets from it.
            NetworkUtils.ServerSteamID = hostSteamID;
            // The session is accepted ahead of time so the host's replies can arrive without
            // waiting for OnP2PSessionRequest.
            SteamNetworking.AcceptP2PSessionWithUser(hostSteamID);
            Logger.Echo("Joining " + SteamFriends.GetFriendPersonaName(hostSteamID) + "...");
            // Sent directly rather than through Send, because IsActive stays false until the join
            // is accepted. The payload is the version string followed by the serialized player, on
            // the AUTH channel.
            SendToHostDirect(SteamPacketType.PLAYER_JOIN, w =>
            {
                w.Write(SpaceGame.SERVER_VERSION_STRING);
                SpaceGame._playerEntity.NetworkSerializePlayer(w);
            }, SteamPacketChannel.AUTH);
        }

        /// <summary>
        /// Leaves the host (telling it when asked) and becomes a lone local game again.
        /// </summary>
        public static void Disconnect(bool notifyHost)
        {
            // Does nothing when not connected to a remote host, so Disconnect can be called more
            // than once.
            if (!NetworkUtils.IsConnectedToRemoteServer)
                return;
            // The host's ID is kept before anything changes, so the session with it can still be
            // closed.
            CSteamID host = NetworkUtils.ServerSteamID;
            if (notifyHost)
            {
                // The leave packet carries only the local Steam ID as a ulong.
                SendToHostDirect(SteamPacketType.PLAYER_LEAVE, w => w.Write((ulong)NetworkUtils.MySteamID), SteamPacketChannel.DEFAULT);
            }
            SteamNetworking.CloseP2PSessionWithUser(host);
            // A copy of the player list is iterated because RemovePlayer changes it. Every remote
            // player leaves the map and the registry, and the local player stays.
            foreach (PlayerEntity player in NetworkUtils.GetPlayers().ToArray())
            {
                if (player != SpaceGame._playerEntity)
                {
                    if (player._map != null)
                        player._map.RemovePlayer(player);
                    NetworkUtils.RemovePlayer(player.SteamID);
                }
            }
            _joinAccepted = false;
            _receivedInitialInfo = false;
            AllowCheats = 0;
            // The server ID points back at the local user, as it does in a local game.
            NetworkUtils.ServerSteamID = NetworkUtils.MySteamID;
        }

        public static void Update(GameTime gameTime)
        {
            // Packets are read only after Start and only while connected to a remote host.
            if (!_started || !NetworkUtils.IsConnectedToRemoteServer)
                return;

            // Every channel of the enum is drained in turn, and each packet waiting on it is read.
            foreach (SteamPacketChannel channel in Enum.GetValues(typeof(SteamPacketChannel)))
            {
                uint size;
                while (SteamNetworking.IsP2PPacketAvailable(out size, (int)channel))
                {
                    // The buffer is replaced by a larger one when a waiting packet does not fit.
                    if (size > _receiveBuffer.Length)
                        _receiveBuffer = new byte[size];
                    uint read;
                    CSteamID sender;
                    // A failed read stops this channel's loop, and Update moves on to the next
                    // channel.
                    if (!SteamNetworking.ReadP2PPacket(_receiveBuffer, size, out read, out sender, (int)channel))
                        break;
                    // Packets from anyone but the host are dropped, and so are empty ones, which
                    // have no type byte.
                    if (sender != NetworkUtils.ServerSteamID || read == 0)
                        continue;
                    try
                    {
                        // Byte 0 is the packet type and the payload is the rest. Example: read = 9
                        // gives a stream over bytes 1..8, an 8-byte payload.
                        using (MemoryStream stream = new MemoryStream(_receiveBuffer, 1, (int)read - 1))
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            HandlePacket((SteamPacketType)_receiveBuffer[0], reader, stream);
                        }
                    }
                    catch (Exception e)
                    {
                        // A packet that throws while being decoded is logged and dropped, and
                        // draining goes on with the next one.
                        Logger.WriteLine("Bad packet from host: " + e);
                    }
                    // A packet such as a join denial or server disconnect may have ended the
                    // connection; reading stops then instead of handling later packets from the
                    // old host.
                    if (!NetworkUtils.IsConnectedToRemoteServer)
                        return;
                }
            }
        }

        #region Sending

        private static bool IsActive
        {
            // A client counts as active only once its join is accepted, and a host only while it
            // has peers. Otherwise Send writes nothing, so single-player never builds packets.
            get { return SteamHandler.Initialized && (NetworkUtils.IsConnectedToRemoteServer ? _joinAccepted : SteamNetworkServer.HasPeers); }
        }

        private static void SendToHostDirect(SteamPacketType packetType, Action<BinaryWriter> writePayload, SteamPacketChannel channel)
        {
            // Always reliable, on the channel the caller names, and not gated by IsActive; used
            // for the join handshake and for leaving.
            SteamNetworkServer.SendTo(NetworkUtils.ServerSteamID, SteamNetworkServer.BuildPacket(packetType, writePayload), channel, EP2PSend.k_EP2PSendReliable);
        }

        /// <summary>
        /// A client sends to its host; the host sends the same packet to all its peers.
        /// </summary>
        private static void Send(SteamPacketType packetType, Action<BinaryWriter> writePayload, EP2PSend sendType = EP2PSend.k_EP2PSendReliable)
        {
            if (!IsActive)
                return;
            // The channel follows from the packet type, so callers choose only the packet and
            // whether it is sent reliably.
            SteamPacketChannel channel = SteamNetworkServer.GetChannel(packetType);
            if (NetworkUtils.IsConnectedToRemoteServer)
                SteamNetworkServer.SendTo(NetworkUtils.ServerSteamID, SteamNetworkServer.BuildPacket(packetType, writePayload), channel, sendType);
            else
                SteamNetworkServer.SendToPeers(packetType, writePayload, channel, sendType, CSteamID.Nil);
        }

        private static void WriteGuid(BinaryWriter w, Guid guid)
        {
            // 16 bytes in Guid.ToByteArray order; ReadGuid rebuilds the same Guid from them.
            w.Write(guid.ToByteArray());
        }

        private static Guid ReadGuid(BinaryReader r)
        {
            return new Guid(r.ReadBytes(16));
        }

        private static void WriteItemOrNone(BinaryWriter w, InventoryItem item)
        {
            // A missing item is written as a 32-bit 0 in place of a serialized item.
            if (item == null)
                w.Write(0);
            else
                InventoryItemHandler.NetworkSerializeInventoryItem(w, item);
        }

        public static void WriteItemAction(BinaryWriter w, PlayerEntity fromPlayer, InventoryItem item, ItemAction itemAction, Vector2 additionalVector, int additionalInt)
        {
            // Layout: 8-byte Steam ID (0 when there is no player), 16-byte Guid, action byte, two
            // floats and an int, 37 bytes in all. The ITEM_ACTION case reads back the same order.
            w.Write(fromPlayer != null ? (ulong)fromPlayer.SteamID : 0ul);
            WriteGuid(w, item.InventoryItemGuid);
            w.Write((byte)itemAction);
            w.Write(additionalVector.X);
            w.Write(additionalVector.Y);
            w.Write(additionalInt);
        }

        public static void SendPlayerSpatialAndInputState(PlayerEntity playerEntity)
        {
            // Sent unreliably, so a lost copy is not resent. The input state is written after the
            // spatial state, and the receiver reads it back as two bytes of flags.
            Send(SteamPacketType.PLAYER_SPATIAL_AND_INPUT_STATE, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                playerEntity.NetworkSerializeSpatialState(w);
                playerEntity.NetworkSerializeInputState(w);
            }, EP2PSend.k_EP2PSendUnreliable);
        }

        public static void SendEquipment(PlayerEntity playerEntity)
        {
            // The receiving player's NetworkDeserializeEquipment reads whatever
            // NetworkSerializeEquipment writes here.
            Send(SteamPacketType.PLAYER_EQUIPMENT, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                playerEntity.NetworkSerializeEquipment(w);
            });
        }

        public static void SendPlayerSetQuickSlotHeldItem(PlayerEntity playerEntity, HeldItem heldItem)
        {
            // Both quick slots are sent, so the receiver holds the sender's current pair.
            Send(SteamPacketType.PLAYER_QUICK_SLOT_HELD_ITEM, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // Both items come from the local HUD's two quick slots. The receiver reads exactly
                // two entries, and each becomes null unless it deserializes to a HeldItem.
                WriteItemOrNone(w, NewHUD._quickSlots[0].GetItem());
                WriteItemOrNone(w, NewHUD._quickSlots[1].GetItem());
            });
        }

        public static void SendPlayerWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction)
        {
            // The action travels as one byte; the receiver hands it to the remote player's held
            // item.
            Send(SteamPacketType.PLAYER_WEAPON_ACTION, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                w.Write((byte)weaponAction);
            });
        }

        public static void SendPlayerGunFire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float rotation)
        {
            // Position and rotation are sent so the receiver fires the remote gun from the same
            // spot and angle.
            Send(SteamPacketType.PLAYER_GUN_FIRE, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                w.Write(bulletSpawnLocation.X);
                w.Write(bulletSpawnLocation.Y);
                w.Write(rotation);
            });
        }

        public static void SendPlayerSetAmmoType(PlayerEntity playerEntity, HeldItem heldItem, InventoryItemType ammoType)
        {
            Send(SteamPacketType.PLAYER_SET_AMMO_TYPE, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // The ammo type travels as an int and is applied to the remote player's held item.
                w.Write((int)ammoType);
            });
        }

        public static void SendPlayerMEGStateChange(PlayerEntity playerEntity, MEGFunction megFunction, bool on)
        {
            Send(SteamPacketType.PLAYER_MEG_STATE_CHANGE, w =>
            {
                // The receiver acts on this only for MEGFunction.LIGHT, setting the player's light
                // flag.
                w.Write((ulong)playerEntity.SteamID);
                w.Write((byte)megFunction);
                w.Write(on);
            });
        }

        public static void SendPlayerBehavior(PlayerEntity playerEntity, LivingEntityBehavior behavior)
        {
            Send(SteamPacketType.PLAYER_BEHAVIOR, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // The behavior travels as one byte and is replayed through ReceivedPlayerBehavior.
                w.Write((byte)behavior);
            });
        }

        public static void SendPlayerPickedUpItem(PlayerEntity playerEntity, InventoryItem item)
        {
            // The item is named only by its Guid; the receiver removes its copy from the world if
            // that copy is lying in a chunk.
            Send(SteamPacketType.PLAYER_PICKED_UP_ITEM, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                WriteGuid(w, item.InventoryItemGuid);
            });
        }

        public static void SendPlayerPickUpItemFromContainer(PlayerEntity playerEntity, Container container, InventoryItem item)
        {
            // The container is named by its physical item's Guid, or by Guid.Empty when it has
            // none, followed by the taken item's Guid.
            InventoryItem containerItem = container.GetPhysicalItem();
            Send(SteamPacketType.PLAYER_PICKED_UP_ITEM_FROM_CONTAINER, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                WriteGuid(w, containerItem != null ? containerItem.InventoryItemGuid : Guid.Empty);
                WriteGuid(w, item.InventoryItemGuid);
            });
        }

        public static void SendPlayerMoveToItem(PlayerEntity playerEntity, InventoryItem item)
        {
            // The remote player is sent walking towards the item with that Guid.
            Send(SteamPacketType.PLAYER_MOVE_TO_ITEM, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                WriteGuid(w, item.InventoryItemGuid);
            });
        }

        public static void SendPlayerMountedItem(PlayerEntity playerEntity, string mountAnimation)
        {
            Send(SteamPacketType.PLAYER_MOUNT_ITEM, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // A null animation name is written as an empty string, because
                // BinaryWriter.Write(string) throws on null.
                w.Write(mountAnimation ?? "");
            });
        }

        public static void SendPlayerPressedGUMPButton(PlayerEntity playerEntity, Container gump, bool on)
        {
            // Nothing is sent for a GUMP without a physical item, since the receiver finds the
            // GUMP only through that item's Guid.
            InventoryItem physicalItem = gump.GetPhysicalItem();
            if (physicalItem == null)
                return;
            Send(SteamPacketType.PLAYER_PRESSED_GUMP_BUTTON, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                WriteGuid(w, physicalItem.InventoryItemGuid);
                w.Write(on);
            });
        }

        public static void SendPlayerCausedStaticPrefabBehavior(PlayerEntity playerEntity, StaticPrefab staticPrefab, StaticPrefabBehavior behavior)
        {
            Send(SteamPacketType.PLAYER_CAUSED_STATIC_PREFAB_BEHAVIOR, w =>
            {
                // Prefabs are named by their int ID and looked up in
                // StaticPrefab._staticPrefabByIDDict on the receiving side.
                w.Write((ulong)playerEntity.SteamID);
                w.Write(staticPrefab.ID);
                w.Write((byte)behavior);
            });
        }

        public static void SendPlayerDamagedStaticPrefab(PlayerEntity playerEntity, StaticPrefab staticPrefab, Vector2 point, int damage)
        {
            Send(SteamPacketType.PLAYER_DAMAGE_STATIC_PREFAB, w =>
            {
                // The hit point and damage are sent so the receiver calls Damage with the same
                // values for that player.
                w.Write((ulong)playerEntity.SteamID);
                w.Write(staticPrefab.ID);
                w.Write(point.X);
                w.Write(point.Y);
                w.Write(damage);
            });
        }

        public static void SendStaticPrefabStateChange(int staticPrefabID, string state)
        {
            // Carries no player ID. Receivers apply it only when they are not the host, and it is
            // not passed on.
            Send(SteamPacketType.STATIC_PREFAB_STATE_CHANGE, w =>
            {
                w.Write(staticPrefabID);
                w.Write(state ?? "");
            });
        }

        public static void SendPlayerCastSpell(PlayerEntity playerEntity, Spell spell, Vector2 origin, Vector2 direction, int seed, float spellDamage)
        {
            // The seed goes to AttemptCast on the receiver, so the spell is cast there with the
            // same seed, origin, direction and damage.
            Send(SteamPacketType.PLAYER_CAST_SPELL, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                w.Write((int)spell.SpellType);
                w.Write(origin.X);
                w.Write(origin.Y);
                w.Write(direction.X);
                w.Write(direction.Y);
                w.Write(seed);
                w.Write(spellDamage);
            });
        }

        public static void SendPlayerCreateMagicStructure(PlayerEntity playerEntity, MagicStructure magicStructure)
        {
            Send(SteamPacketType.PLAYER_CREATE_MAGIC_STRUCTURE, w =>
            {
                // A fixed header (type, centre, lifetime) comes first and the structure's own data
                // follows; the receiver builds the structure from the header before it reads the
                // rest.
                w.Write((ulong)playerEntity.SteamID);
                w.Write((int)magicStructure.MagicStructureType);
                w.Write(magicStructure.PositionCenter.X);
                w.Write(magicStructure.PositionCenter.Y);
                w.Write(magicStructure.LifetimeRemainingMS);
                magicStructure.NetworkSerialize(w);
            });
        }

        public static void SendPlayerShootProjectile(PlayerEntity playerEntity, Projectile projectile, bool top)
        {
            Send(SteamPacketType.PROJECTILE, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // The projectile's type is sent by its full name. The receiver resolves it with
                // Type.GetType and builds it with a parameterless constructor, so only position,
                // velocity, owner and the top/bottom choice carry over.
                w.Write(projectile.GetType().FullName);
                w.Write(top);
                w.Write(projectile.X);
                w.Write(projectile.Y);
                w.Write(projectile.VelX);
                w.Write(projectile.VelY);
            });
        }

        public static void SendPlayerChat(PlayerEntity playerEntity, string message)
        {
            Send(SteamPacketType.PLAYER_CHAT, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // The message must not be null, because BinaryWriter.Write(string) throws on null.
                w.Write(message);
            });
        }

        public static void SendNewItem(InventoryItem item)
        {
            // The whole item is serialized; the receiver files it into the chunk at the item's
            // global centre.
            Send(SteamPacketType.ITEM_DATA, w => InventoryItemHandler.NetworkSerializeInventoryItem(w, item));
        }

        public static void SendItemAction(PlayerEntity fromPlayer, InventoryItem item, ItemAction itemAction, Vector2 additionalVector, int additionalInt = 0)
        {
            // The layout is the one WriteItemAction writes; the receiver reads the same fields in
            // the same order.
            Send(SteamPacketType.ITEM_ACTION, w => WriteItemAction(w, fromPlayer, item, itemAction, additionalVector, additionalInt));
        }

        /// <summary>
        /// Teleports go through the host, which moves the player and sends back the chunks there.
        /// </summary>
        public static void SendPlayerRequestTeleport(PlayerEntity playerEntity, Vector2 location)
        {
            Send(SteamPacketType.PLAYER_REQUEST_TELEPORT, w =>
            {
                // The requested location goes to the host, which carries out the teleport.
                w.Write((ulong)playerEntity.SteamID);
                w.Write(location.X);
                w.Write(location.Y);
            });
        }

        public static void SendPlayerRequestHomeward(PlayerEntity playerEntity, LivingEntity target, Guid lastXenolithGuid)
        {
            Send(SteamPacketType.PLAYER_REQUEST_HOMEWARD, w =>
            {
                w.Write((ulong)playerEntity.SteamID);
                // A missing target is sent as -1 in place of a living entity ID.
                w.Write(target != null ? target.LivingEntityID : -1);
                WriteGuid(w, lastXenolithGuid);
            });
        }

        #endregion

        #region Receiving

        private static PlayerEntity ReadPlayer(BinaryReader r)
        {
            // Reads the 8-byte Steam ID; callers treat a null result as an unknown player.
            return NetworkUtils.GetPlayer(new CSteamID(r.ReadUInt64()));
        }

        private static StaticPrefab FindStaticPrefab(int id)
        {
            StaticPrefab staticPrefab;
            // TryGetValue leaves the result null when the ID is unknown, so every caller checks
            // for null.
            StaticPrefab._staticPrefabByIDDict.TryGetValue(id, out staticPrefab);
            return staticPrefab;
        }

        private static SpriterPlant FindFlora(int id)
        {
            SpriterPlant plant;
            SpriterPlant._plantByIDDict.TryGetValue(id, out plant);
            return plant;
        }

        private static LivingEntity FindLivingEntity(int id)
        {
            LivingEntity livingEntity;
            LivingEntity._livingEntityByID.TryGetValue(id, out livingEntity);
            return livingEntity;
        }

        private static InventoryItem FindItemInChunk(Chunk chunk, uint itemID)
        {
            // Searches each collection of the chunk's ItemColliders; the first collection holding
            // the ID supplies the item, and null means no collection has it.
            foreach (InventoryItemCollection items in chunk.ItemColliders.Values)
            {
                if (items.Contains(itemID))
                    return items[itemID];
            }
            return null;
        }

        /// <summary>
        /// Applies one packet. Returns true for player packets, which the host passes on to its
        /// other peers after applying them.
        /// </summary>
        public static bool HandlePacket(SteamPacketType packetType, BinaryReader r, MemoryStream stream)
        {
            // The current map may be null, so cases that touch it check first. Each packet has its
            // own stream, so a case that returns early cannot misalign the next packet.
            Map map = SpaceGame._map;
            switch (packetType)
            {
                // Player packets (sent by any player, relayed by the host)
                case SteamPacketType.PLAYER_SPATIAL_AND_INPUT_STATE:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        // Packets about the local player are neither applied nor passed on, since
                        // the local game already has that state.
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        player.NetworkDeserializeSpatialState(r);
                        byte input1 = r.ReadByte();
                        byte input2 = r.ReadByte();
                        // The first byte holds eight movement and key flags at bits 0..7; the
                        // second holds seven mouse, shield, quick-slot and grapple flags at bits
                        // 0..6, read as NetworkUtils.GetBoolFromByte reads them.
                        player.MovingLeft = NetworkUtils.GetBoolFromByte(input1, 0);
                        player.MovingRight = NetworkUtils.GetBoolFromByte(input1, 1);
                        player.HoldingClimb = NetworkUtils.GetBoolFromByte(input1, 2);
                        player.HoldingDown = NetworkUtils.GetBoolFromByte(input1, 3);
                        player.HoldingRun = NetworkUtils.GetBoolFromByte(input1, 4);
                        player.HoldingCrouch = NetworkUtils.GetBoolFromByte(input1, 5);
                        player.HoldingKick = NetworkUtils.GetBoolFromByte(input1, 6);
                        player.HoldingSpace = NetworkUtils.GetBoolFromByte(input1, 7);
                        player.LeftMouseDown = NetworkUtils.GetBoolFromByte(input2, 0);
                        player.RightMouseDown = NetworkUtils.GetBoolFromByte(input2, 1);
                        player.MiddleMouseDown = NetworkUtils.GetBoolFromByte(input2, 2);
                        player.HoldingShield = NetworkUtils.GetBoolFromByte(input2, 3);
                        player.QuickSlot0Active = NetworkUtils.GetBoolFromByte(input2, 4);
                        player.QuickSlot1Active = NetworkUtils.GetBoolFromByte(input2, 5);
                        player.GrappleButtonDown = NetworkUtils.GetBoolFromByte(input2, 6);
                        // Stamps the tick of this update on the player.
                        player.LastSpatialUpdateFromServerTicks = SpaceGame._ticks;
                        return true;
                    }
                case SteamPacketType.PLAYER_EQUIPMENT:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        player.NetworkDeserializeEquipment(r);
                        return true;
                    }
                case SteamPacketType.PLAYER_QUICK_SLOT_HELD_ITEM:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        // Exactly two entries are read, matching the pair the sender wrote. Each
                        // one is bound to the remote player, or stored as null when it is not a
                        // HeldItem.
                        for (int i = 0; i < 2; i++)
                        {
                            HeldItem heldItem = InventoryItemHandler.NetworkDeSerializeInventoryItem(r) as HeldItem;
                            if (heldItem != null)
                                heldItem._curPlayerEntity = player;
                            player._remoteQuickSlotItems[i] = heldItem;
                        }
                        return true;
                    }
                case SteamPacketType.PLAYER_WEAPON_ACTION:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        // The action byte is read before the player check, so the fields are
                        // consumed in the order they were written.
                        WeaponAction weaponAction = (WeaponAction)r.ReadByte();
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        // Ignored when the remote player holds nothing.
                        if (player.HeldItem != null)
                            player.HeldItem.NetworkReceivedAction(player, weaponAction, r);
                        return true;
                    }
                case SteamPacketType.PLAYER_GUN_FIRE:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        Vector2 location = new Vector2(r.ReadSingle(), r.ReadSingle());
                        float rotation = r.ReadSingle();
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        // Only a held Gun fires. It plays the fire animation and then fires at the
                        // sent location and rotation on the player's own map.
                        Gun gun = player.HeldItem as Gun;
                        if (gun != null)
                        {
                            gun.PlayFireAnimation(player);
                            gun.Fire(player, player._map, location, rotation);
                        }
                        return true;
                    }
                case SteamPacketType.PLAYER_SET_AMMO_TYPE:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        InventoryItemType ammoType = (InventoryItemType)r.ReadInt32();
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        if (player.HeldItem != null)
                            player.HeldItem.SetAmmo(ammoType);
                        return true;
                    }
                case SteamPacketType.PLAYER_MEG_STATE_CHANGE:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        MEGFunction megFunction = (MEGFunction)r.ReadByte();
                        bool on = r.ReadBoolean();
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        // Every MEG function is read and passed on, but only LIGHT changes
                        // anything here.
                        if (megFunction == MEGFunction.LIGHT)
                            player._lightToggledOn = on;
                        return true;
                    }
                case SteamPacketType.PLAYER_BEHAVIOR:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        LivingEntityBehavior behavior = (LivingEntityBehavior)r.ReadByte();
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        player.ReceivedPlayerBehavior(behavior);
                        return true;
                    }
                case SteamPacketType.PLAYER_PICKED_UP_ITEM:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        InventoryItem item = InventoryItem.GetInventoryItemByGuid(ReadGuid(r));
                        // The item is removed from the world whether or not the player is known,
                        // and the packet is passed on in either case.
                        if (item != null && item.IsInWorld && item.CurChunk != null)
                            item.CurChunk.RemoveItemFromWorld(item);
                        return true;
                    }
                case SteamPacketType.PLAYER_PICKED_UP_ITEM_FROM_CONTAINER:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        // The two Guids are read in the order the sender wrote them, container
                        // first.
                        ContainerItem containerItem = InventoryItem.GetInventoryItemByGuid(ReadGuid(r)) as ContainerItem;
                        InventoryItem item = InventoryItem.GetInventoryItemByGuid(ReadGuid(r));
                        // The item leaves the container's UI only when both the container and the
                        // item are known here.
                        if (containerItem != null && item != null)
                            containerItem.GetContainerUI().RemoveItem(item, true);
                        return true;
                    }
                case SteamPacketType.PLAYER_MOVE_TO_ITEM:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        InventoryItem item = InventoryItem.GetInventoryItemByGuid(ReadGuid(r));
                        if (player == null || player == SpaceGame._playerEntity || item == null)
                            return false;
                        player.MoveToEntityDynamic(item);
                        return true;
                    }
                case SteamPacketType.PLAYER_MOUNT_ITEM:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        string mountAnimation = r.ReadString();
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        // Blends into the sent animation over 0.5.
                        player._animationPlayer.TransitionToAnimation(mountAnimation, 0.5f);
                        return true;
                    }
                case SteamPacketType.PLAYER_PRESSED_GUMP_BUTTON:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        ContainerItem containerItem = InventoryItem.GetInventoryItemByGuid(ReadGuid(r)) as ContainerItem;
                        bool on = r.ReadBoolean();
                        // The button press reaches the container's UI only when the Guid names a
                        // ContainerItem that has one.
                        if (containerItem != null && containerItem.GetContainerUI() != null)
                            containerItem.GetContainerUI().ReceivedPressedButton(on);
                        return true;
                    }
                case SteamPacketType.PLAYER_CAUSED_STATIC_PREFAB_BEHAVIOR:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        StaticPrefab staticPrefab = FindStaticPrefab(r.ReadInt32());
                        StaticPrefabBehavior behavior = (StaticPrefabBehavior)r.ReadByte();
                        // Unlike most player packets, this one is applied for any known player,
                        // including the local one.
                        if (player == null || staticPrefab == null)
                            return false;
                        staticPrefab.PlayerCausedBehavior(player, behavior);
                        return true;
                    }
                case SteamPacketType.PLAYER_DAMAGE_STATIC_PREFAB:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        StaticPrefab staticPrefab = FindStaticPrefab(r.ReadInt32());
                        Vector2 point = new Vector2(r.ReadSingle(), r.ReadSingle());
                        int damage = r.ReadInt32();
                        // Damage is applied for any known player and any known prefab, and the
                        // packet is passed on once it has been applied.
                        if (player == null || staticPrefab == null)
                            return false;
                        staticPrefab.Damage(player, point, damage);
                        return true;
                    }
                case SteamPacketType.STATIC_PREFAB_STATE_CHANGE:
                    {
                        StaticPrefab staticPrefab = FindStaticPrefab(r.ReadInt32());
                        string state = r.ReadString();
                        // Only clients apply the state. Hosts ignore it, and it always returns
                        // false, so it is never passed on.
                        if (staticPrefab != null && !NetworkUtils.IsHost)
                            staticPrefab.SetState(state, true);
                        return false;
                    }
                case SteamPacketType.PLAYER_CAST_SPELL:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        // The spell object is built from its type before the check; an unknown
                        // type gives null and the packet is dropped.
                        Spell spell = Spell.GetNewSpellBySpellType((SpellType)r.ReadInt32());
                        Vector2 origin = new Vector2(r.ReadSingle(), r.ReadSingle());
                        Vector2 direction = new Vector2(r.ReadSingle(), r.ReadSingle());
                        int seed = r.ReadInt32();
                        float spellDamage = r.ReadSingle();
                        if (player == null || player == SpaceGame._playerEntity || spell == null)
                            return false;
                        spell.AttemptCast(player._map, player, origin, direction, seed, spellDamage);
                        return true;
                    }
                case SteamPacketType.PLAYER_CREATE_MAGIC_STRUCTURE:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        MagicStructureType type = (MagicStructureType)r.ReadInt32();
                        Vector2 center = new Vector2(r.ReadSingle(), r.ReadSingle());
                        int lifetime = r.ReadInt32();
                        // Only a missing map is checked here, so the structure is added whether or
                        // not the sender is known.
                        if (map == null)
                            return false;
                        // An unknown structure type gives null and is dropped before its
                        // serialized data is read.
                        MagicStructure magicStructure = MagicStructure.GetNewMagicStructureByMagicStructureType(map, type, center, lifetime);
                        if (magicStructure == null)
                            return false;
                        magicStructure.NetworkDeserialize(r);
                        map.AddMagicStructure(magicStructure);
                        return true;
                    }
                case SteamPacketType.PROJECTILE:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        // Type.GetType returns null for a name it cannot resolve, and the packet
                        // is then dropped.
                        Type projectileType = Type.GetType(r.ReadString());
                        bool top = r.ReadBoolean();
                        Vector2 position = new Vector2(r.ReadSingle(), r.ReadSingle());
                        Vector2 velocity = new Vector2(r.ReadSingle(), r.ReadSingle());
                        if (player == null || player == SpaceGame._playerEntity || map == null || projectileType == null)
                            return false;
                        Projectile projectile;
                        try
                        {
                            // A type without a parameterless constructor throws
                            // MissingMethodException. A type that is not a Projectile gives null
                            // through as. Both are dropped.
                            projectile = Activator.CreateInstance(projectileType) as Projectile;
                        }
                        catch (MissingMethodException)
                        {
                            Logger.WriteLine("Cannot rebuild projectile " + projectileType.Name);
                            return false;
                        }
                        if (projectile == null)
                            return false;
                        projectile.Pos = position;
                        projectile.Velocity = velocity;
                        projectile.Owner = player;
                        // The sent flag chooses between the top and bottom projectile lists.
                        if (top)
                            EntityHandler.AddTopProjectile(map, projectile);
                        else
                            EntityHandler.AddBottomProjectile(map, projectile);
                        return true;
                    }
                case SteamPacketType.PLAYER_CHAT:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        string message = r.ReadString();
                        if (player == null || player == SpaceGame._playerEntity)
                            return false;
                        // Chat from the local player is not echoed back into its own chat lines.
                        player.AddChatLine(message);
                        return true;
                    }

                // Host to clients
                case SteamPacketType.SERVER_HOST_STEAMID:
                    // Replaces the ID that Update accepts packets from, so later packets must come
                    // from this sender.
                    NetworkUtils.ServerSteamID = new CSteamID(r.ReadUInt64());
                    return false;
                case SteamPacketType.PLAYER_JOIN_ACCEPTED:
                    // From here on IsActive lets Send work, and the initial world data is
                    // requested on its own channel with an empty payload.
                    _joinAccepted = true;
                    AllowCheats = r.ReadInt32();
                    Logger.Echo("Joined the game; loading the world.");
                    SendToHostDirect(SteamPacketType.INITIAL_INFO_REQUEST, null, SteamPacketChannel.INITIAL_INFO);
                    return false;
                case SteamPacketType.PLAYER_JOIN_DENIED:
                    // The denial reason is shown, and the client disconnects without telling the
                    // host. The check after HandlePacket in Update then stops reading.
                    Logger.Echo("Join refused: " + r.ReadString());
                    Disconnect(false);
                    return false;
                case SteamPacketType.VERSION_PROBLEM:
                    // Shows both version strings side by side before leaving.
                    Logger.Echo("The host runs version " + r.ReadString() + ", this game " + SpaceGame.SERVER_VERSION_STRING + ".");
                    Disconnect(false);
                    return false;
                case SteamPacketType.INTRO_MAP_PROBLEM:
                    Logger.Echo("The host is still in the intro.");
                    Disconnect(false);
                    return false;
                case SteamPacketType.SERVER_DISCONNECT:
                    Logger.Echo("The host ended the game.");
                    Disconnect(false);
                    return false;
                case SteamPacketType.MULTIPLAYER_SETTINGS:
                    AllowCheats = r.ReadInt32();
                    return false;
                case SteamPacketType.MAP_INFO:
                    {
                        // Every field is read so the packet is consumed in order, but only the
                        // time is applied; the rest is logged.
                        string mapName = r.ReadString();
                        string universeName = r.ReadString();
                        int seed = r.ReadInt32();
                        int chunksWide = r.ReadInt32();
                        int chunksHigh = r.ReadInt32();
                        int timeMS = r.ReadInt32();
                        Guid mapGuid = ReadGuid(r);
                        if (map != null)
                            map.TimeMS = timeMS;
                        Logger.WriteLine("Host map " + mapName + " (" + universeName + ", " + chunksWide + "x" + chunksHigh + " chunks, seed " + seed + ")");
                        return false;
                    }
                case SteamPacketType.PLAYER_INITIAL_INFO:
                case SteamPacketType.PLAYER_JOIN:
                    {
                        // Both packet types share the layout of an 8-byte Steam ID followed by a
                        // serialized player. The local user and players already known are skipped,
                        // so a repeated packet cannot add a duplicate.
                        CSteamID steamID = new CSteamID(r.ReadUInt64());
                        if (steamID == NetworkUtils.MySteamID || NetworkUtils.GetPlayer(steamID) != null)
                            return false;
                        PlayerEntity player = PlayerEntity.NetworkDeserializePlayer(r);
                        NetworkUtils.AddPlayer(player, steamID);
                        if (map != null)
                            map.AddPlayer(player);
                        // Only PLAYER_JOIN announces the arrival; players listed in the initial
                        // info join quietly.
                        if (packetType == SteamPacketType.PLAYER_JOIN)
                            Logger.Echo("Player: " + SteamFriends.GetFriendPersonaName(steamID) + " joined.");
                        return false;
                    }
                case SteamPacketType.PLAYER_LEAVE:
                    {
                        CSteamID steamID = new CSteamID(r.ReadUInt64());
                        PlayerEntity player = NetworkUtils.GetPlayer(steamID);
                        // The local player is never removed by this packet.
                        if (player != null && player != SpaceGame._playerEntity)
                        {
                            if (player._map != null)
                                player._map.RemovePlayer(player);
                            NetworkUtils.RemovePlayer(steamID);
                            Logger.Echo("Player: " + SteamFriends.GetFriendPersonaName(steamID) + " left.");
                        }
                        return false;
                    }
                case SteamPacketType.FINISHED_INITIAL_INFO:
                    // Marks that the initial world data has finished arriving; ReceivedInitialInfo
                    // reports it.
                    _receivedInitialInfo = true;
                    return false;
                case SteamPacketType.CHUNK_DATA:
                    {
                        // C# evaluates arguments left to right, so the first int is the chunk's
                        // first coordinate. The decoder gets the stream as well as the reader.
                        Chunk chunk = map != null ? map.GetChunk(r.ReadInt32(), r.ReadInt32()) : null;
                        if (chunk != null)
                            chunk.NetworkDecode(r, stream);
                        return false;
                    }
                case SteamPacketType.CELESTIAL_OBJECT_DATA:
                    {
                        string celestialObjects = r.ReadString();
                        if (map != null && map.ParallaxMap != null)
                            map.ParallaxMap.DeSerializeCelestialObjects(celestialObjects);
                        return false;
                    }
                case SteamPacketType.PLAYER_TELEPORT:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        Vector2 location = new Vector2(r.ReadSingle(), r.ReadSingle());
                        // The teleport is carried out on the player's own map, and only when the
                        // player has one.
                        if (player != null && player._map != null)
                            player._map.Teleport(player, location);
                        return false;
                    }
                case SteamPacketType.PLAYER_HIDDEN:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        bool hidden = r.ReadBoolean();
                        // Applies to any known player, the local one included.
                        if (player != null)
                            player._hidden = hidden;
                        return false;
                    }
                case SteamPacketType.PLAYER_FINISH_RESPAWN:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        if (player != null)
                            player.SpawnedInSpawner();
                        return false;
                    }
                case SteamPacketType.PLAYER_RESPAWN_AT_LOCATION:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        Vector2 location = new Vector2(r.ReadSingle(), r.ReadSingle());
                        bool atXenolith = r.ReadBoolean();
                        // The sent location and Xenolith flag go to Respawned, with false passed
                        // as its first argument.
                        if (player != null)
                            player.Respawned(false, location, atXenolith);
                        return false;
                    }
                case SteamPacketType.PLAYER_RESPAWN_AT_PREFAB:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        int prefabID = r.ReadInt32();
                        Vector2 location = new Vector2(r.ReadSingle(), r.ReadSingle());
                        SP_Respawner respawner = FindStaticPrefab(prefabID) as SP_Respawner;
                        if (player == null)
                            return false;
                        // With a known SP_Respawner, that prefab runs the respawn. Otherwise the
                        // player respawns simply and is teleported to the sent location.
                        if (respawner != null)
                        {
                            respawner.StartRespawn(player);
                        }
                        else
                        {
                            player.SimpleRespawned();
                            if (player._map != null)
                                player._map.Teleport(player, location);
                        }
                        return false;
                    }
                case SteamPacketType.ITEM_DATA:
                    {
                        InventoryItem item = InventoryItemHandler.NetworkDeSerializeInventoryItem(r);
                        // The item goes into the chunk at its own global centre; without such a
                        // chunk, or without a map, it is discarded.
                        Chunk chunk = item != null && map != null ? map.GetChunkAtPoint(item.GetGlobalCenter()) : null;
                        if (chunk != null)
                        {
                            // A resent item replaces the copy already here.
                            InventoryItem existing = InventoryItem.GetInventoryItemByGuid(item.InventoryItemGuid);
                            if (existing != null && existing.CurChunk != null)
                                existing.CurChunk.RemoveItemFromWorld(existing);
                            chunk.AddItem(item);
                            // Registered after being added, so Guid lookups find the new copy
                            // rather than the one removed above.
                            InventoryItem.AddInventoryItemToDictionaryRecursively(item);
                        }
                        return false;
                    }
                case SteamPacketType.ITEM_AMOUNT:
                    {
                        InventoryItem item = InventoryItem.GetInventoryItemByGuid(ReadGuid(r));
                        int amount = r.ReadInt32();
                        // Only the amount is replaced; an unknown Guid is ignored.
                        if (item != null)
                            item.Amount = amount;
                        return false;
                    }
                case SteamPacketType.ITEM_ACTION:
                    {
                        PlayerEntity player = ReadPlayer(r);
                        InventoryItem item = InventoryItem.GetInventoryItemByGuid(ReadGuid(r));
                        ItemAction itemAction = (ItemAction)r.ReadByte();
                        Vector2 additionalVector = new Vector2(r.ReadSingle(), r.ReadSingle());
                        // The fields are read in the order WriteItemAction writes them.
                        int additionalInt = r.ReadInt32();
                        // The host decides (and re-sends) what a client asked for; clients apply
                        // what the host sent.
                        if (item != null)
                            item.DoItemAction(itemAction, !NetworkUtils.IsHost, additionalVector, additionalInt, player);
                        return false;
                    }
                case SteamPacketType.RECENTLY_MOVED_ITEMS:
                    {
                        // Each entry is 28 bytes: a uint item ID, then position and velocity as
                        // float pairs.
                        int count = r.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            uint itemID = r.ReadUInt32();
                            Vector2 position = new Vector2(r.ReadSingle(), r.ReadSingle());
                            Vector2 velocity = new Vector2(r.ReadSingle(), r.ReadSingle());
                            // The item is looked up in the chunk at its new position, so it is
                            // found only if that chunk already holds it.
                            Chunk chunk = map != null ? map.GetChunkAtPoint(position) : null;
                            InventoryItem item = chunk != null ? FindItemInChunk(chunk, itemID) : null;
                            if (item != null)
                            {
                                item.Pos = position;
                                item.Velocity = velocity;
                            }
                        }
                        return false;
                    }
                case SteamPacketType.ITEM_POSITIONS:
                    {
                        Chunk chunk = map != null ? map.GetChunk(r.ReadInt32(), r.ReadInt32()) : null;
                        // The compressed block is read even when the chunk is missing, and is then
                        // ignored.
                        byte[] positions = Zip.Decompress(r.ReadBytes(r.ReadInt32()));
                        if (chunk == null)
                            return false;
                        using (BinaryReader positionReader = new BinaryReader(new MemoryStream(positions)))
                        {
                            // Records are 12 bytes each (uint ID plus two floats). Reading stops
                            // when fewer than 12 bytes remain; example: 36 bytes give 3 records.
                            while (positionReader.BaseStream.Position + 12 <= positionReader.BaseStream.Length)
                            {
                                InventoryItem item = FindItemInChunk(chunk, positionReader.ReadUInt32());
                                float x = positionReader.ReadSingle();
                                float y = positionReader.ReadSingle();
                                if (item != null)
                                {
                                    // Only the position changes; velocity is left as it was.
                                    item.X = x;
                                    item.Y = y;
                                }
                            }
                        }
                        return false;
                    }
                case SteamPacketType.ITEM_ATTACHED_TO_SPRITE_ENTITY:
                    {
                        InventoryItem item = InventoryItem.GetInventoryItemByGuid(ReadGuid(r));
                        SpriteAnimatedDynamicEntity entity = FindLivingEntity(r.ReadInt32()) as SpriteAnimatedDynamicEntity;
                        Vector2 diffPos = new Vector2(r.ReadSingle(), r.ReadSingle());
                        float diffAngle = r.ReadSingle();
                        if (item != null && entity != null)
                        {
                            // The offset and angle are set on the item before it is attached to
                            // the entity.
                            item._diffPos = diffPos;
                            item._diffAngle = diffAngle;
                            entity.AttachDynamicEntity(item);
                        }
                        return false;
                    }
                case SteamPacketType.DEPOSIT_HEALTH:
                    {
                        SignsOfLife.Entities.Items.Deposits.Deposit deposit = InventoryItem.GetInventoryItemByGuid(ReadGuid(r)) as SignsOfLife.Entities.Items.Deposits.Deposit;
                        int health = r.ReadInt32();
                        // The health goes to the deposit with true as the second argument.
                        if (deposit != null)
                            deposit.SetHealth(health, true);
                        return false;
                    }
                case SteamPacketType.REFINER_START_RECIPE:
                    {
                        ContainerItem refiner = InventoryItem.GetInventoryItemByGuid(ReadGuid(r)) as ContainerItem;
                        int recipeID = r.ReadInt32();
                        bool burningFuel = r.ReadBoolean();
                        float fuelRemaining = r.ReadSingle();
                        float curFuelMax = r.ReadSingle();
                        // Only a container whose UI is a refining GUMP is updated.
                        GUMP_Refining gump = refiner != null ? refiner.GetContainerUI() as GUMP_Refining : null;
                        if (gump != null)
                        {
                            // The fuel state is copied in before the recipe starts. When no recipe
                            // in Config.SmeltingRecipes has the sent ID, the fuel values change
                            // but no recipe starts.
                            gump._burningFuel = burningFuel;
                            gump._fuelRemaining = fuelRemaining;
                            gump._curFuelMax = curFuelMax;
                            foreach (SmeltingRecipe recipe in Config.SmeltingRecipes)
                            {
                                if (recipe._id == recipeID)
                                {
                                    gump.StartRecipe(recipe, true);
                                    break;
                                }
                            }
                        }
                        return false;
                    }
                case SteamPacketType.TILE_CHANGE:
                    {
                        // Layout: x, y, a foreground flag, tile ID, flipped flag, then rotation,
                        // health and covering bytes. The foreground flag chooses which tile layer
                        // is set.
                        int tileX = r.ReadInt32();
                        int tileY = r.ReadInt32();
                        bool foreground = r.ReadBoolean();
                        int tileID = r.ReadInt32();
                        bool flipped = r.ReadBoolean();
                        byte rotByte = r.ReadByte();
                        byte health = r.ReadByte();
                        byte covering = r.ReadByte();
                        if (map == null)
                            return false;
                        if (foreground)
                            map.SetTileByID(tileX, tileY, tileID, flipped, rotByte, false, health, covering);
                        else
                            map.SetModifiableBackgroundTileByID(tileX, tileY, tileID, flipped, rotByte, false, health, covering);
                        return false;
                    }
                case SteamPacketType.TILE_PROPERTY:
                    {
                        int tileX = r.ReadInt32();
                        int tileY = r.ReadInt32();
                        TileProperty tileProperty = (TileProperty)r.ReadByte();
                        int lifeTimeMS = r.ReadInt32();
                        // The intensity is always read but is used only when the tile is corroded.
                        float intensity = r.ReadSingle();
                        if (map == null)
                            return false;
                        // FIRE ignites and RADIATION irradiates; every other property corrodes the
                        // tile with the sent intensity.
                        if (tileProperty == TileProperty.FIRE)
                            map.IgniteTile(tileX, tileY, lifeTimeMS);
                        else if (tileProperty == TileProperty.RADIATION)
                            map.IrradiateTile(tileX, tileY, lifeTimeMS);
                        else
                            map.CorrodeTile(tileX, tileY, lifeTimeMS, intensity);
                        return false;
                    }
                case SteamPacketType.SET_MAP_POWERED:
                    // Power follows the generator each frame; losing it means the generator is gone.
                    if (!r.ReadBoolean() && map != null)
                        map._pioneerGenerator = null;
                    // A true value changes nothing.
                    return false;
                case SteamPacketType.REMOVE_STATIC_PREFAB:
                    {
                        StaticPrefab staticPrefab = FindStaticPrefab(r.ReadInt32());
                        // The prefab is removed through the map, and only when both the prefab and
                        // the map exist.
                        if (staticPrefab != null && map != null)
                            map.RemoveStaticPrefab(staticPrefab);
                        return false;
                    }
                case SteamPacketType.BUSH_DATA:
                    {
                        Chunk chunk = map != null ? map.GetChunk(r.ReadInt32(), r.ReadInt32()) : null;
                        // The bush bytes are read before the chunk check, so the packet is
                        // consumed even when it is dropped.
                        byte[] bushes = r.ReadBytes(r.ReadInt32());
                        if (chunk == null)
                            return false;
                        // A copy is iterated because RemoveBush alters the list. Only bushes whose
                        // base lies in this chunk are cleared before the sent set replaces them;
                        // neighbours' bushes stay.
                        foreach (Bush bush in new List<Bush>(chunk.NearbyBushes))
                        {
                            if (map.GetChunkAtPoint(bush.BaseCenter) == chunk)
                                chunk.RemoveBush(bush);
                        }
                        chunk.NewDeSerializeBushes(map, bushes);
                        return false;
                    }
                case SteamPacketType.BUSH_BREAK:
                    {
                        Bush bush;
                        // Looked up in Bush._bushByIDDict; the bush breaks first and is then
                        // removed from the map, with false passed to RemoveBush.
                        if (Bush._bushByIDDict.TryGetValue(r.ReadInt32(), out bush) && map != null)
                        {
                            bush.Break();
                            map.RemoveBush(bush, false);
                        }
                        return false;
                    }
                case SteamPacketType.FLORA_DATA:
                    {
                        SpriterPlant plant = SpriterPlant.NetworkDeserialize(r);
                        // A plant whose ID is already registered is not added a second time.
                        if (plant != null && map != null && !SpriterPlant._plantByIDDict.ContainsKey(plant.ID))
                            map.AddSpriterPlantToWorld(plant, false);
                        return false;
                    }
                case SteamPacketType.FLORA_REMOVE:
                    {
                        SpriterPlant plant = FindFlora(r.ReadInt32());
                        // The plant is removed through its own chunk; a plant without a chunk is
                        // left alone.
                        if (plant != null && plant.CurChunk != null)
                            plant.CurChunk.RemoveSpriterPlant(plant);
                        return false;
                    }
                case SteamPacketType.FLORA_STATE:
                    {
                        SpriterPlant plant = FindFlora(r.ReadInt32());
                        SpriterPlant.FloraState floraState = (SpriterPlant.FloraState)r.ReadByte();
                        // Unknown plant IDs are ignored.
                        if (plant != null)
                            plant.SetFloraState(floraState);
                        return false;
                    }
                case SteamPacketType.FLORA_ANIMATION:
                    {
                        SpriterPlant plant = FindFlora(r.ReadInt32());
                        string animationName = r.ReadString();
                        float animationSpeed = r.ReadSingle();
                        bool transition = r.ReadBoolean();
                        float transitionTime = r.ReadSingle();
                        if (plant == null)
                            return false;
                        // The flag chooses between blending into the animation and starting it
                        // outright. The speed is set again after either call.
                        if (transition)
                            plant.TransitionAnimation(animationName, transitionTime, animationSpeed);
                        else
                            plant.PlayAnimation(animationName, animationSpeed);
                        plant.SetAnimationSpeed(animationSpeed);
                        return false;
                    }
                case SteamPacketType.FLORA_ATTACHED_ITEM_DATA:
                    {
                        SpriterPlant plant = FindFlora(r.ReadInt32());
                        // The plant reads its own update data from the rest of the packet.
                        if (plant != null)
                            plant.NetworkDeserializeUpdate(r);
                        return false;
                    }
                case SteamPacketType.FLORA_DETACH_DYNAMIC_ENTITY:
                    {
                        SpriterPlant plant = FindFlora(r.ReadInt32());
                        InventoryItem item = InventoryItem.GetInventoryItemByGuid(ReadGuid(r));
                        // The item is detached only when both the plant and the item are known
                        // here.
                        if (plant != null && item != null)
                            plant.DetachDynamicEntity(item);
                        return false;
                    }
                case SteamPacketType.FLORA_UPDATE:
                    {
                        int count = r.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            int id = r.ReadInt32();
                            SpriterPlant plant = FindFlora(id);
                            // The entries carry no length, so an unknown plant's update cannot be
                            // skipped. Reading stops at the first unknown ID and the entries after
                            // it are lost.
                            if (plant == null)
                                return false;
                            plant.NetworkDeserializeUpdate(r);
                        }
                        return false;
                    }
                case SteamPacketType.PROJECTILE_FROM_CREATURE:
                    {
                        LivingEntity owner = FindLivingEntity(r.ReadInt32());
                        bool top = r.ReadBoolean();
                        Vector2 position = new Vector2(r.ReadSingle(), r.ReadSingle());
                        Vector2 velocity = new Vector2(r.ReadSingle(), r.ReadSingle());
                        // Only a Pupa owner produces a projectile here, which is always PupaSpit;
                        // any other or unknown owner is ignored.
                        Pupa pupa = owner as Pupa;
                        if (pupa != null && map != null)
                        {
                            SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.PupaSpit spit = new SignsOfLife.Entities.Items.Weapons.Guns.Projectiles.PupaSpit(position.X, position.Y, velocity, pupa);
                            if (top)
                                EntityHandler.AddTopProjectile(map, spit);
                            else
                                EntityHandler.AddBottomProjectile(map, spit);
                        }
                        return false;
                    }
                case SteamPacketType.STATIC_PREFAB_DATA:
                    {
                        StaticPrefab staticPrefab = FindStaticPrefab(r.ReadInt32());
                        // The prefab reads its own properties from the rest of the packet.
                        if (staticPrefab != null)
                            staticPrefab.NetworkDeserializeProperties(r);
                        return false;
                    }
                case SteamPacketType.LIVING_ENTITY_SPATIAL_STATE:
                    {
                        LivingEntity livingEntity = FindLivingEntity(r.ReadInt32());
                        // Entities are found by their int ID in LivingEntity._livingEntityByID,
                        // and unknown IDs are ignored.
                        if (livingEntity != null)
                            livingEntity.NetworkDeserializeSpatialState(r);
                        return false;
                    }
                case SteamPacketType.LIVING_ENTITY_ACTION:
                    {
                        LivingEntity livingEntity = FindLivingEntity(r.ReadInt32());
                        // The entity decodes its current action from the rest of the packet.
                        if (livingEntity != null)
                            livingEntity.NetworkDeserializeCurrentAction(r);
                        return false;
                    }
                case SteamPacketType.ADDITIONAL_LIVING_ENTITY_DATA:
                    {
                        LivingEntity livingEntity = FindLivingEntity(r.ReadInt32());
                        AdditionalLivingEntityAction action = (AdditionalLivingEntityAction)r.ReadByte();
                        // The data is length-prefixed and read in full even when the entity is
                        // unknown, then handed over together with the action byte.
                        byte[] data = r.ReadBytes(r.ReadInt32());
                        if (livingEntity != null)
                            livingEntity.PerformAdditionalAction(data, action);
                        return false;
                    }
                default:
                    // Unknown packet types are logged and never passed on.
                    Logger.WriteLine("Unhandled packet " + packetType);
                    return false;
            }
        }

        #endregion
    }
}
