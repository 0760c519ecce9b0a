/*
 * Handles the Steam Workshop side of modding: finding subscribed mods and publishing one.
 * GetSubscribedItems records the folder of each subscription that is already installed and asks
 * Steam to download the others. Update then polls the pending downloads each frame, and the
 * ItemInstalled callback also records them, until none are left or the timeout passes.
 * GetWorkshopModDirectories and GetPublishedFileId answer from the recorded folders. Only one
 * upload runs at a time. A new item is created first and then filled by SubmitUpdate, while an
 * edit goes straight to SubmitUpdate; Steam results arrive in the call-result handlers, and a
 * started upload ends in FinishUpload, which clears IsUploading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using SignsOfLife.Modding;
using Steamworks;

namespace SignsOfLife.Steam
{
    /// <summary>
    /// Steam Workshop side of modding: finds the subscribed mods (waiting for their downloads at
    /// launch, at most SUBSCRIBED_ITEMS_TIMEOUT_MS) and creates or updates a published mod from a
    /// WorkshopCandidateInfo.
    /// </summary>
    class SteamWorkshopHandler
    {
        /// <summary>
        /// Set only by Initialize, which creates the handler once; the constructor is private.
        /// </summary>
        public static SteamWorkshopHandler singleton;

        private const int SUBSCRIBED_ITEMS_TIMEOUT_MS = 30000;

        /// <summary>
        /// True while subscribed downloads are still awaited; it is set by GetSubscribedItems and
        /// cleared by Update.
        /// </summary>
        private bool _checkingSubscribedItems;
        /// <summary>
        /// Game time that Update has added up since the last GetSubscribedItems, compared against
        /// SUBSCRIBED_ITEMS_TIMEOUT_MS.
        /// </summary>
        private int _checkingTimeMS;
        private List<PublishedFileId_t> _pendingDownloads = new List<PublishedFileId_t>();
        private Dictionary<PublishedFileId_t, string> _installedFolders = new Dictionary<PublishedFileId_t, string>();

        private Callback<ItemInstalled_t> _itemInstalledCallback;
        private CallResult<CreateItemResult_t> _createItemResult;
        private CallResult<SubmitItemUpdateResult_t> _submitItemUpdateResult;
        /// <summary>
        /// Kept across the asynchronous steps, because the Steam results carry only ids and not the
        /// title or paths.
        /// </summary>
        private WorkshopCandidateInfo _uploadingCandidate;

        public bool IsUploading { get; private set; }
        public bool LastUploadSucceeded { get; private set; }
        public string UploadMessage { get; private set; }
        public ulong LastPublishedFileId { get; private set; }

        public bool CheckingSubscribedItems
        {
            get { return _checkingSubscribedItems; }
        }

        public static void Initialize()
        {
            if (singleton == null)
            {
                singleton = new SteamWorkshopHandler();
            }
        }

        private SteamWorkshopHandler()
        {
            UploadMessage = "";
            _itemInstalledCallback = Callback<ItemInstalled_t>.Create(OnItemInstalled);
            _createItemResult = CallResult<CreateItemResult_t>.Create(OnCreateItemResult);
            _submitItemUpdateResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItemUpdateResult);
        }

        /// <summary>
        /// Records every installed subscription and starts the download of the others; the check
        /// stays on until they are installed or the time runs out.
        /// </summary>
        public void GetSubscribedItems()
        {
            // Clears earlier results so a second call starts the check afresh.
            _installedFolders.Clear();
            _pendingDownloads.Clear();
            _checkingTimeMS = 0;

            uint count = SteamUGC.GetNumSubscribedItems();
            PublishedFileId_t[] items = new PublishedFileId_t[count];
            // Steam may fill fewer entries than it counted, so the loop runs to filled and not to
            // count.
            uint filled = SteamUGC.GetSubscribedItems(items, count);
            for (int i = 0; i < filled; i++)
            {
                if (!RecordInstalled(items[i]))
                {
                    // Only items whose download request Steam accepts are awaited; a refused item
                    // is neither recorded nor waited for.
                    if (SteamUGC.DownloadItem(items[i], true))
                        _pendingDownloads.Add(items[i]);
                }
            }
            // With nothing pending, the check ends at once and Update returns immediately.
            _checkingSubscribedItems = _pendingDownloads.Count > 0;
        }

        private bool RecordInstalled(PublishedFileId_t item)
        {
            uint state = SteamUGC.GetItemState(item);
            // An item flagged as needing an update counts as not installed, so it is downloaded
            // again; for example, Installed|NeedsUpdate returns false.
            if ((state & (uint)EItemState.k_EItemStateInstalled) == 0 || (state & (uint)EItemState.k_EItemStateNeedsUpdate) != 0)
                return false;

            ulong sizeOnDisk;
            string folder;
            uint timeStamp;
            // 1024 is the folder buffer size given to Steam. A reported folder that is missing on
            // disk also counts as not installed.
            if (!SteamUGC.GetItemInstallInfo(item, out sizeOnDisk, out folder, 1024, out timeStamp) || !Directory.Exists(folder))
                return false;
            // Assigning through the indexer lets a repeated record overwrite the earlier one
            // instead of throwing.
            _installedFolders[item] = folder;
            return true;
        }

        private void OnItemInstalled(ItemInstalled_t installed)
        {
            // Ignores installs of items that are not awaited. After the timeout, items still left
            // in the list can be recorded here later.
            if (_pendingDownloads.Contains(installed.m_nPublishedFileId) && RecordInstalled(installed.m_nPublishedFileId))
            {
                _pendingDownloads.Remove(installed.m_nPublishedFileId);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (!_checkingSubscribedItems)
                return;

            // The cast drops the fraction each frame; 60 frames of 16.67 ms add 960, not 1000.
            _checkingTimeMS += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = _pendingDownloads.Count - 1; i >= 0; i--)
            {
                if (RecordInstalled(_pendingDownloads[i]))
                    _pendingDownloads.RemoveAt(i);
            }
            // Items still pending at the timeout stay out of _installedFolders, so their folders
            // are not returned as mod directories.
            if (_pendingDownloads.Count == 0 || _checkingTimeMS >= SUBSCRIBED_ITEMS_TIMEOUT_MS)
            {
                if (_pendingDownloads.Count > 0)
                    Logger.WriteLine(_pendingDownloads.Count + " workshop items did not finish downloading.");
                _checkingSubscribedItems = false;
            }
        }

        public List<string> GetWorkshopModDirectories()
        {
            // Returns a copy so callers cannot change the recorded folders.
            return new List<string>(_installedFolders.Values);
        }

        /// <summary>
        /// The published id of an installed workshop mod folder, or 0 when it is not one.
        /// </summary>
        public ulong GetPublishedFileId(string modDirectory)
        {
            foreach (KeyValuePair<PublishedFileId_t, string> pair in _installedFolders)
            {
                // Both sides are turned into full paths and compared without regard to case, so a
                // relative or differently cased path to the same folder still matches.
                if (string.Equals(Path.GetFullPath(pair.Value), Path.GetFullPath(modDirectory), StringComparison.OrdinalIgnoreCase))
                    return (ulong)pair.Key;
            }
            return 0;
        }

        /// <summary>
        /// Publishes the candidate as a new workshop item: the item is created first, then filled
        /// by the same update an edit uses.
        /// </summary>
        public void UploadNewItem(WorkshopCandidateInfo candidate)
        {
            if (!BeginUpload(candidate))
                return;
            // The new item's id arrives in OnCreateItemResult, which goes on to SubmitUpdate.
            SteamAPICall_t call = SteamUGC.CreateItem(SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeCommunity);
            if (call == SteamAPICall_t.Invalid)
            {
                FinishUpload(false, "The workshop item could not be created.");
                return;
            }
            _createItemResult.Set(call);
        }

        public void EditItem(ulong publishedFileId, WorkshopCandidateInfo candidate)
        {
            if (!BeginUpload(candidate))
                return;
            SubmitUpdate(new PublishedFileId_t(publishedFileId));
        }

        private bool BeginUpload(WorkshopCandidateInfo candidate)
        {
            // A second upload while one is running is dropped and leaves the state unchanged.
            if (IsUploading)
                return false;
            // Fields are set before the Steam check so that failure still goes through
            // FinishUpload like every other outcome.
            _uploadingCandidate = candidate;
            IsUploading = true;
            UploadMessage = "Uploading " + candidate.Title;
            if (!SteamHandler.Initialized)
            {
                FinishUpload(false, "Steam is not running.");
                return false;
            }
            return true;
        }

        private void OnCreateItemResult(CreateItemResult_t result, bool ioFailure)
        {
            if (ioFailure || result.m_eResult != EResult.k_EResultOK)
            {
                FinishUpload(false, "Creating the workshop item failed: " + result.m_eResult);
                return;
            }
            // Creation still succeeded; the item only stays hidden until the agreement is
            // accepted.
            if (result.m_bUserNeedsToAcceptWorkshopLegalAgreement)
                Logger.Echo("Accept the Steam Workshop legal agreement to make the item visible.");
            SubmitUpdate(result.m_nPublishedFileId);
        }

        private void SubmitUpdate(PublishedFileId_t publishedFileId)
        {
            WorkshopCandidateInfo candidate = _uploadingCandidate;
            // Set before the update starts, so after a failure it still holds the id of the item
            // concerned, including a newly created one.
            LastPublishedFileId = (ulong)publishedFileId;
            UGCUpdateHandle_t handle = SteamUGC.StartItemUpdate(SteamUtils.GetAppID(), publishedFileId);
            if (handle == UGCUpdateHandle_t.Invalid)
            {
                FinishUpload(false, "The workshop item could not be updated.");
                return;
            }
            SteamUGC.SetItemTitle(handle, candidate.Title);
            SteamUGC.SetItemDescription(handle, candidate.Description);
            // An empty content folder or preview leaves that part of the item unchanged, and tags
            // are sent only when there is at least one.
            if (!string.IsNullOrEmpty(candidate.ContentFolder))
                SteamUGC.SetItemContent(handle, ResolvePath(candidate, candidate.ContentFolder));
            if (!string.IsNullOrEmpty(candidate.PreviewImage))
                SteamUGC.SetItemPreview(handle, ResolvePath(candidate, candidate.PreviewImage));
            if (candidate.Tags != null && candidate.Tags.Count > 0)
                SteamUGC.SetItemTags(handle, candidate.Tags);

            SteamAPICall_t call = SteamUGC.SubmitItemUpdate(handle, candidate.ChangeNote);
            if (call == SteamAPICall_t.Invalid)
            {
                FinishUpload(false, "The workshop update could not be submitted.");
                return;
            }
            _submitItemUpdateResult.Set(call);
        }

        private static string ResolvePath(WorkshopCandidateInfo candidate, string path)
        {
            // A rooted path, or a candidate with no SourceDirectory, resolves against the working
            // folder. Otherwise SourceDirectory "Mods/Foo" with "preview.png" gives the full path
            // of Mods/Foo/preview.png.
            if (Path.IsPathRooted(path) || string.IsNullOrEmpty(candidate.SourceDirectory))
                return Path.GetFullPath(path);
            return Path.GetFullPath(Path.Combine(candidate.SourceDirectory, path));
        }

        private void OnSubmitItemUpdateResult(SubmitItemUpdateResult_t result, bool ioFailure)
        {
            if (ioFailure || result.m_eResult != EResult.k_EResultOK)
                FinishUpload(false, "The workshop upload failed: " + result.m_eResult);
            else
                FinishUpload(true, "Uploaded " + _uploadingCandidate.Title + " (" + result.m_nPublishedFileId + ").");
        }

        private void FinishUpload(bool success, string message)
        {
            // Clearing IsUploading is what lets BeginUpload accept the next upload.
            IsUploading = false;
            LastUploadSucceeded = success;
            UploadMessage = message;
            Logger.Echo(message);
        }
    }
}
