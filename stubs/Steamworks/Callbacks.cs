// Stands in for Steamworks.NET's Callback<T> / CallResult<T> and the callback data structs the game uses.
// Registered handlers run from SteamAPI.RunCallbacks when results are posted; with Steam absent none are.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    internal static class CallbackDispatcher
    {
        private static readonly Dictionary<Type, List<object>> _callbacks = new Dictionary<Type, List<object>>();
        private static readonly List<object> _callResults = new List<object>();
        private static readonly Queue<Action> _pending = new Queue<Action>();

        internal static void Register<T>(Callback<T> callback) where T : struct
        {
            List<object> list;
            if (!_callbacks.TryGetValue(typeof(T), out list))
            {
                list = new List<object>();
                _callbacks.Add(typeof(T), list);
            }
            list.Add(callback);
        }

        internal static void Unregister<T>(Callback<T> callback) where T : struct
        {
            List<object> list;
            if (_callbacks.TryGetValue(typeof(T), out list))
            {
                list.Remove(callback);
            }
        }

        internal static void RegisterCallResult(object callResult)
        {
            if (!_callResults.Contains(callResult))
            {
                _callResults.Add(callResult);
            }
        }

        internal static void UnregisterCallResult(object callResult)
        {
            _callResults.Remove(callResult);
        }

        /// <summary>Queues a callback result for every Callback&lt;T&gt; registered for its type.</summary>
        internal static void Post<T>(T data) where T : struct
        {
            _pending.Enqueue(() =>
            {
                List<object> list;
                if (_callbacks.TryGetValue(typeof(T), out list))
                {
                    foreach (Callback<T> callback in list.ToArray())
                    {
                        callback.OnRunCallback(data);
                    }
                }
            });
        }

        /// <summary>Queues the result of an asynchronous call for the CallResult&lt;T&gt; waiting on it.</summary>
        internal static void Complete<T>(SteamAPICall_t call, T data, bool ioFailure) where T : struct
        {
            _pending.Enqueue(() =>
            {
                foreach (object o in _callResults.ToArray())
                {
                    CallResult<T> callResult = o as CallResult<T>;
                    if (callResult != null && callResult.Handle == call)
                    {
                        callResult.OnRunCallResult(data, ioFailure);
                    }
                }
            });
        }

        internal static void RunFrame()
        {
            int count = _pending.Count;
            for (int i = 0; i < count; i++)
            {
                _pending.Dequeue()();
            }
        }
    }

    public sealed class Callback<T> : IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private event DispatchDelegate _func;
        private bool _registered;

        /// <summary>
        /// Steamworks.NET's constructor also takes an optional bGameServer flag to listen for
        /// game-server callbacks, while this stub has no such flag and registers every callback
        /// with the one dispatcher.
        /// </summary>
        public Callback(DispatchDelegate func)
        {
            _func = func;
            Register();
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        public void Register()
        {
            if (!_registered)
            {
                CallbackDispatcher.Register(this);
                _registered = true;
            }
        }

        public void Unregister()
        {
            if (_registered)
            {
                CallbackDispatcher.Unregister(this);
                _registered = false;
            }
        }

        internal void OnRunCallback(T data)
        {
            if (_func != null)
            {
                _func(data);
            }
        }

        public void Dispose()
        {
            Unregister();
        }
    }

    public sealed class CallResult<T> : IDisposable where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private event APIDispatchDelegate _func;
        private SteamAPICall_t _handle = SteamAPICall_t.Invalid;

        public CallResult(APIDispatchDelegate func = null)
        {
            _func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public SteamAPICall_t Handle
        {
            get { return _handle; }
        }

        /// <summary>Waits for the result of hAPICall; an invalid call handle never completes.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                _func = func;
            }
            _handle = hAPICall;
            if (hAPICall != SteamAPICall_t.Invalid)
            {
                CallbackDispatcher.RegisterCallResult(this);
            }
        }

        public bool IsActive()
        {
            return _handle != SteamAPICall_t.Invalid;
        }

        public void Cancel()
        {
            _handle = SteamAPICall_t.Invalid;
            CallbackDispatcher.UnregisterCallResult(this);
        }

        internal void OnRunCallResult(T data, bool ioFailure)
        {
            _handle = SteamAPICall_t.Invalid;
            CallbackDispatcher.UnregisterCallResult(this);
            if (_func != null)
            {
                _func(data, ioFailure);
            }
        }

        public void Dispose()
        {
            Cancel();
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct GlobalStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct RemoteStorageFileShareResult_t
    {
        public EResult m_eResult;
        public UGCHandle_t m_hFile;
        public string m_rgchFilename;
    }

    public struct RemoteStoragePublishFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct ItemInstalled_t
    {
        public AppId_t m_unAppID;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct P2PSessionRequest_t
    {
        public CSteamID m_steamIDRemote;
    }

    public struct P2PSessionConnectFail_t
    {
        public CSteamID m_steamIDRemote;
        public byte m_eP2PSessionError;
    }

    public struct GameRichPresenceJoinRequested_t
    {
        public CSteamID m_steamIDFriend;
        public string m_rgchConnect;
    }
}
