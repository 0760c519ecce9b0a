/*
 * Keeps static networking state shared across the game: the local and server Steam IDs, a
 * rich-presence flag, and a registry of connected players keyed by Steam ID. Assigning either
 * Steam ID through its property recomputes whether this process is a client of a remote server,
 * and IsHost and IsClient read that one flag. The player registry holds a dictionary and a list
 * that AddPlayer, RemovePlayer and ClearPlayers update together. Helpers pack and unpack bits in a
 * byte and convert an address to a 32-bit integer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SignsOfLife.Entities;
using Steamworks;

namespace SignsOfLife.Network
{
    internal class NetworkUtils
    {
        private static CSteamID _serverSteamID = CSteamID.Nil;
        /// <summary>
        /// Initialize writes this field directly, so the connected flag is recomputed only when the
        /// MySteamID or ServerSteamID setters run.
        /// </summary>
        private static CSteamID _mySteamID = CSteamID.Nil;
        private static bool _isRichPresenceSet = false;
        /// <summary>
        /// Defaults to false, so IsHost is true until a Steam ID setter runs.
        /// </summary>
        private static bool _isConnectedToRemoteServer;
        public static Dictionary<CSteamID, PlayerEntity> _playerEntityBySteamIDDict = new Dictionary<CSteamID, PlayerEntity>();
        public static List<PlayerEntity> _playerEntities = new List<PlayerEntity>();

        public static void Initialize()
        {
            _mySteamID = SteamUser.GetSteamID();
        }

        public static uint IPAddressToUInt32(System.Net.IPAddress address)
        {
            return (uint)address.GetAddressBytes()[0] << 24 |
                   (uint)address.GetAddressBytes()[1] << 16 |
                   (uint)address.GetAddressBytes()[2] << 8 |
                   (uint)address.GetAddressBytes()[3];
        }

        public static CSteamID ServerSteamID
        {
            get { return _serverSteamID; }
            set
            {
                _serverSteamID = value;
                UpdateConnectedToRemoveServer();
            }
        }

        public static CSteamID MySteamID
        {
            get { return _mySteamID; }
            set
            {
                _mySteamID = value;
                UpdateConnectedToRemoveServer();
            }
        }

        public static bool IsRichPresenceSet
        {
            get { return _isRichPresenceSet; }
            set
            {
                _isRichPresenceSet = value;
            }
        }

        public static bool IsConnectedToRemoteServer
        {
            get { return _isConnectedToRemoteServer; }
            private set
            {
                _isConnectedToRemoteServer = value;
            }
        }

        private static void UpdateConnectedToRemoveServer()
        {
            // Equal IDs, including both still Nil, mean this process is the server.
            if (_mySteamID == _serverSteamID)
            {
                _isConnectedToRemoteServer = false;
            }
            else
            {
                _isConnectedToRemoteServer = true;
            }
        }

        public static void AddPlayer(PlayerEntity playerEntity, CSteamID steamID)
        {
            playerEntity.SteamID = steamID;
            // Dictionary.Add throws on a duplicate Steam ID before the list is touched, so the
            // list and the dictionary stay in step.
            _playerEntityBySteamIDDict.Add(steamID, playerEntity);
            _playerEntities.Add(playerEntity);
        }

        public static void RemovePlayer(CSteamID steamID)
        {
            // An unknown ID is ignored.
            if (_playerEntityBySteamIDDict.ContainsKey(steamID))
            {
                PlayerEntity playerEntity = _playerEntityBySteamIDDict[steamID];
                _playerEntities.Remove(playerEntity);
                _playerEntityBySteamIDDict.Remove(steamID);
            }
        }

        public static void ClearPlayers()
        {
            _playerEntityBySteamIDDict.Clear();
            _playerEntities.Clear();
        }

        public static List<PlayerEntity> GetPlayers()
        {
            // Returns the live list, so callers changing it change the registry.
            return _playerEntities;
        }

        public static PlayerEntity GetPlayer(CSteamID steamID)
        {
            if (_playerEntityBySteamIDDict.ContainsKey(steamID))
            {
                 return _playerEntityBySteamIDDict[steamID];
            }
            return null;
        }

         public static byte ConvertToByte(BitArray bits)
        {
            if (bits.Count != 8)
            {
                throw new ArgumentException("bits");
            }

            byte[] bytes = new byte[1];
            // Bit 0 of the BitArray becomes the least significant bit, so only bits[0] set gives
            // 1.
            bits.CopyTo(bytes, 0);
            return bytes[0];
        }

        public static bool GetBoolFromByte(byte b, int bitNumber)
        {
            // Bit 0 is the least significant bit, matching ConvertToByte. For b = 5, bit 2 is
            // true.
            return (b & (1 << bitNumber)) != 0;
        }

        public static bool IsHost
        {
            get
            {
                return !_isConnectedToRemoteServer;
            }
        }

        public static bool IsClient
        {
            get
            {
                return _isConnectedToRemoteServer;
            }
        }

    }
}
