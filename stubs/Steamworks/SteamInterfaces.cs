// Stands in for Steamworks.NET's static interfaces (SteamAPI, SteamUtils, SteamUser, SteamFriends, SteamUserStats,
// SteamRemoteStorage, SteamUGC, SteamController, SteamNetworking). No Steam client is reachable here, so Init
// answers false and every call answers as Steam does when it is not running: no user, stats, files,
// subscriptions, controllers or packets.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool _running;

        internal static bool IsRunning
        {
            get { return _running; }
        }

        /// <summary>Connects to a running Steam client; there is none, so this answers false.</summary>
        public static bool Init()
        {
            _running = false;
            return _running;
        }

        public static void Shutdown()
        {
            _running = false;
        }

        /// <summary>
        /// Steamworks.NET reports whether the Steam client process is running, even before Init,
        /// while this stub returns _running, which only Init and Shutdown set and both set to
        /// false, so it is always false.
        /// </summary>
        public static bool IsSteamRunning()
        {
            return _running;
        }

        public static void RunCallbacks()
        {
            CallbackDispatcher.RunFrame();
        }
    }

    /// <summary>
    /// Steamworks.NET checks at the start of its calls that Steam has been initialised and throws
    /// InvalidOperationException when it has not, while this class and the classes below return
    /// empty or failing values instead, so code that runs without a successful SteamAPI.Init
    /// carries on rather than stopping.
    /// </summary>
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return AppId_t.Invalid;
        }

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            return false;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return CSteamID.Nil;
        }
    }

    public static class SteamFriends
    {
        private static readonly Dictionary<string, string> _richPresence = new Dictionary<string, string>();

        public static string GetPersonaName()
        {
            return string.Empty;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return string.Empty;
        }

        /// <summary>Keeps the keys locally; without Steam they reach no friend, so this answers false.</summary>
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            // Steam removes a key whose value is null or an empty string, while this stub removes
            // it only for null and keeps an empty string as a stored value.
            if (pchValue == null)
            {
                _richPresence.Remove(pchKey);
            }
            else
            {
                _richPresence[pchKey] = pchValue;
            }
            return SteamAPI.IsRunning;
        }

        public static void ClearRichPresence()
        {
            _richPresence.Clear();
        }

        public static string GetFriendRichPresence(CSteamID steamIDFriend, string pchKey)
        {
            return string.Empty;
        }

        /// <summary>Without Steam there is no friend list.</summary>
        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return 0;
        }

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return CSteamID.Nil;
        }

        /// <summary>0 means no avatar image is set.</summary>
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
        {
            return 0;
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static bool ClearAchievement(string pchName)
        {
            return false;
        }

        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
        {
            return false;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            return false;
        }

        public static bool SetStat(string pchName, int nData)
        {
            return false;
        }

        public static bool SetStat(string pchName, float fData)
        {
            return false;
        }

        public static SteamAPICall_t RequestGlobalStats(int nHistoryDays)
        {
            // Steam returns a live call handle whose GlobalStatsReceived_t result arrives later,
            // while this Invalid handle makes CallResult.Set skip registration, so a handler
            // waiting on it never runs.
            return SteamAPICall_t.Invalid;
        }

        public static bool GetGlobalStat(string pchStatName, out double pData)
        {
            pData = 0;
            return false;
        }

        public static bool GetGlobalStat(string pchStatName, out long pData)
        {
            pData = 0;
            return false;
        }
    }

    public static class SteamRemoteStorage
    {
        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            return false;
        }

        /// <summary>Returns the number of bytes read: none without Steam Cloud.</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            return 0;
        }

        public static int GetFileSize(string pchFile)
        {
            return 0;
        }

        public static bool FileExists(string pchFile)
        {
            return false;
        }

        public static SteamAPICall_t FileShare(string pchFile)
        {
            return SteamAPICall_t.Invalid;
        }

        public static SteamAPICall_t PublishWorkshopFile(string pchFile, string pchPreviewFile, AppId_t nConsumerAppId, string pchTitle, string pchDescription, ERemoteStoragePublishedFileVisibility eVisibility, IList<string> pTags, EWorkshopFileType eWorkshopFileType)
        {
            return SteamAPICall_t.Invalid;
        }
    }

    public static class SteamUGC
    {
        public static uint GetNumSubscribedItems()
        {
            return 0;
        }

        /// <summary>Fills pvecPublishedFileID with the subscribed items and returns how many it wrote.</summary>
        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            return 0;
        }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID)
        {
            return (uint)EItemState.k_EItemStateNone;
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            return false;
        }

        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
        {
            return false;
        }

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            return SteamAPICall_t.Invalid;
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            return UGCUpdateHandle_t.Invalid;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
        {
            return false;
        }

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
        {
            return false;
        }

        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
        {
            return false;
        }

        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags)
        {
            return false;
        }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            return false;
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
        {
            return false;
        }

        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            return SteamAPICall_t.Invalid;
        }
    }

    public static class SteamController
    {
        public static bool Init()
        {
            return false;
        }

        public static bool Shutdown()
        {
            return true;
        }

        public static void RunFrame()
        {
        }

        /// <summary>Writes the connected controllers into handlesOut and returns their count: none here.</summary>
        public static int GetConnectedControllers(ControllerHandle_t[] handlesOut)
        {
            if (handlesOut != null)
            {
                Array.Clear(handlesOut, 0, handlesOut.Length);
            }
            return 0;
        }

        public static bool ShowBindingPanel(ControllerHandle_t controllerHandle)
        {
            return false;
        }

        public static ControllerActionSetHandle_t GetActionSetHandle(string pszActionSetName)
        {
            return new ControllerActionSetHandle_t();
        }

        public static void ActivateActionSet(ControllerHandle_t controllerHandle, ControllerActionSetHandle_t actionSetHandle)
        {
        }

        public static ControllerActionSetHandle_t GetCurrentActionSet(ControllerHandle_t controllerHandle)
        {
            return new ControllerActionSetHandle_t();
        }

        public static ControllerDigitalActionHandle_t GetDigitalActionHandle(string pszActionName)
        {
            return new ControllerDigitalActionHandle_t();
        }

        public static ControllerDigitalActionData_t GetDigitalActionData(ControllerHandle_t controllerHandle, ControllerDigitalActionHandle_t digitalActionHandle)
        {
            return new ControllerDigitalActionData_t();
        }

        public static ControllerAnalogActionHandle_t GetAnalogActionHandle(string pszActionName)
        {
            return new ControllerAnalogActionHandle_t();
        }

        public static ControllerAnalogActionData_t GetAnalogActionData(ControllerHandle_t controllerHandle, ControllerAnalogActionHandle_t analogActionHandle)
        {
            return new ControllerAnalogActionData_t();
        }

        public static void TriggerHapticPulse(ControllerHandle_t controllerHandle, ESteamControllerPad eTargetPad, ushort usDurationMicroSec)
        {
        }
    }

    public static class SteamNetworking
    {
        /// <summary>Sends a packet to a peer; with no Steam connection nothing can be sent.</summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            return false;
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            pcubMsgSize = 0;
            return false;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            pcubMsgSize = 0;
            psteamIDRemote = CSteamID.Nil;
            return false;
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            return false;
        }

        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
        {
            return false;
        }
    }
}
