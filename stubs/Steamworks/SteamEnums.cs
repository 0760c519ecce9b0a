// Stands in for Steamworks.NET's enums (EResult, ERemoteStoragePublishedFileVisibility, EWorkshopFileType,
// ESteamControllerPad, EControllerSourceMode, EP2PSend, EP2PSessionError, EItemState, EFriendFlags), with
// Steam's numbers.
using System;

namespace Steamworks
{
    /// <summary>
    /// Only some of Steam's result codes are named here, while Steamworks.NET's EResult has many
    /// more, so any other code arrives as an unnamed number.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultNoConnection = 3,
        k_EResultInvalidParam = 8,
        k_EResultFileNotFound = 9,
        k_EResultAccessDenied = 15,
        k_EResultTimeout = 16,
        k_EResultInsufficientPrivilege = 20,
        k_EResultLimitExceeded = 25,
    }

    public enum ERemoteStoragePublishedFileVisibility
    {
        k_ERemoteStoragePublishedFileVisibilityPublic = 0,
        k_ERemoteStoragePublishedFileVisibilityFriendsOnly = 1,
        k_ERemoteStoragePublishedFileVisibilityPrivate = 2,
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeFirst = 0,
        k_EWorkshopFileTypeCommunity = 0,
        k_EWorkshopFileTypeMicrotransaction = 1,
        k_EWorkshopFileTypeCollection = 2,
    }

    public enum ESteamControllerPad
    {
        k_ESteamControllerPad_Left = 0,
        k_ESteamControllerPad_Right = 1,
    }

    public enum EControllerSourceMode
    {
        k_EControllerSourceMode_None = 0,
        k_EControllerSourceMode_Dpad = 1,
        k_EControllerSourceMode_Buttons = 2,
        k_EControllerSourceMode_FourButtons = 3,
        k_EControllerSourceMode_AbsoluteMouse = 4,
        k_EControllerSourceMode_RelativeMouse = 5,
        k_EControllerSourceMode_JoystickMove = 6,
    }

    public enum EP2PSend
    {
        k_EP2PSendUnreliable = 0,
        k_EP2PSendUnreliableNoDelay = 1,
        k_EP2PSendReliable = 2,
        k_EP2PSendReliableWithBuffering = 3,
    }

    public enum EP2PSessionError
    {
        k_EP2PSessionErrorNone = 0,
        k_EP2PSessionErrorNotRunningApp = 1,
        k_EP2PSessionErrorNoRightsToApp = 2,
        k_EP2PSessionErrorDestinationNotLoggedIn = 3,
        k_EP2PSessionErrorTimeout = 4,
    }

    [Flags]
    public enum EItemState
    {
        k_EItemStateNone = 0,
        k_EItemStateSubscribed = 1,
        k_EItemStateLegacyItem = 2,
        k_EItemStateInstalled = 4,
        k_EItemStateNeedsUpdate = 8,
        k_EItemStateDownloading = 16,
        k_EItemStateDownloadPending = 32,
    }

    [Flags]
    public enum EFriendFlags
    {
        /// <summary>
        /// Steamworks.NET defines more flags, including k_EFriendFlagAll, while this stub has only
        /// Immediate.
        /// </summary>
        k_EFriendFlagImmediate = 0x04,
    }
}
