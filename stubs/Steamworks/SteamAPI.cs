// Stand-in for Steamworks.NET: SteamAPI.RunCallbacks and the Callback/CallResult dispatch of queued answers.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        static readonly List<Action> queue = new List<Action>();
        static ulong lastCall;

        /// <summary>Delivers every answer queued before this call; answers queued by handlers wait for the next call.</summary>
        public static void RunCallbacks()
        {
            var batch = queue.ToArray();
            queue.Clear();
            foreach (var deliver in batch)
            {
                deliver();
            }
        }

        /// <summary>Drops the queued answers, the waiting calls and what the user and the servers keep.</summary>
        internal static void Reset()
        {
            queue.Clear();
            CallResult<LeaderboardFindResult_t>.Reset();
            CallResult<LeaderboardScoresDownloaded_t>.Reset();
            CallResult<LeaderboardScoreUploaded_t>.Reset();
            Callback<UserStatsReceived_t>.Reset();
            Callback<UserStatsStored_t>.Reset();
            Callback<UserAchievementStored_t>.Reset();
            SteamUserStats.Reset();
            SteamFriends.names.Clear();
        }

        /// <summary>Queues the answer to a new API call and returns the call's handle.</summary>
        internal static SteamAPICall_t Answer<T>(T result)
        {
            var call = new SteamAPICall_t(++lastCall);
            queue.Add(() => CallResult<T>.Deliver(call, result));
            return call;
        }

        /// <summary>Queues a broadcast to every registered Callback of T.</summary>
        internal static void Broadcast<T>(T data)
        {
            queue.Add(() => Callback<T>.Deliver(data));
        }
    }

    /// <summary>A handler for broadcasts of T; it stays registered while the object is alive.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<WeakReference<Callback<T>>> registered = new List<WeakReference<Callback<T>>>();

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(new WeakReference<Callback<T>>(callback));
            return callback;
        }

        internal static void Reset()
        {
            registered.Clear();
        }

        internal static void Deliver(T data)
        {
            registered.RemoveAll(w => !w.TryGetTarget(out _));
            foreach (var weak in registered.ToArray())
            {
                if (weak.TryGetTarget(out var callback))
                {
                    callback.func(data);
                }
            }
        }
    }

    /// <summary>Receives the answer of one API call; Set on a new call drops the pending one.</summary>
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        static readonly Dictionary<ulong, CallResult<T>> waiting = new Dictionary<ulong, CallResult<T>>();

        APIDispatchDelegate func;
        ulong call;

        CallResult(APIDispatchDelegate func)
        {
            this.func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                this.func = func;
            }
            waiting.Remove(call);
            call = hAPICall.m_SteamAPICall;
            waiting[call] = this;
        }

        internal static void Reset()
        {
            waiting.Clear();
        }

        internal static void Deliver(SteamAPICall_t hAPICall, T result)
        {
            CallResult<T> callResult;
            if (waiting.TryGetValue(hAPICall.m_SteamAPICall, out callResult))
            {
                waiting.Remove(hAPICall.m_SteamAPICall);
                callResult.call = 0;
                if (callResult.func != null)
                {
                    callResult.func(result, false);
                }
            }
        }
    }
}
