// Stand-in for Steamworks.NET (namespace Steamworks): a plain in-memory Steam client for one session.
// Stats, achievements and rich presence are kept in static tables; callbacks are queued and delivered
// by SteamManager's Update. Only the members the game calls, plus read-backs for the host and tests.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID id) => id.m_GameID;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        // A new registration of the same handler (same method on the same object) replaces the old
        // one, as the caller overwrites the field that held it.
        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.RemoveAll(c => c.func == func);
            registered.Add(callback);
            return callback;
        }

        internal static void Dispatch(T param)
        {
            foreach (var callback in registered.ToArray())
            {
                // Handlers of destroyed scripts are dropped (Unity null).
                if (callback.func.Target is UnityEngine.Object owner && owner == null)
                {
                    registered.Remove(callback);
                    continue;
                }
                callback.func(param);
            }
        }
    }

    // The queue of pending callbacks, run by SteamManager.Update.
    internal static class CallbackQueue
    {
        static readonly Queue<Action> pending = new Queue<Action>();

        public static void Post<T>(T param)
        {
            pending.Enqueue(() => Callback<T>.Dispatch(param));
        }

        public static void Run()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++)
                pending.Dequeue()();
        }
    }

    public static class SteamUtils
    {
        // Steam's public test app id.
        internal const uint AppId = 480;

        public static AppId_t GetAppID() => new AppId_t(AppId);
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        static readonly HashSet<string> achievements = new HashSet<string>();
        static readonly List<string> unstored = new List<string>();

        static ulong GameId => (ulong)new CGameID(SteamUtils.GetAppID());

        public static bool RequestCurrentStats()
        {
            CallbackQueue.Post(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (achievements.Add(pchName))
                unstored.Add(pchName);
            return true;
        }

        // Read-back of an achievement (the host and tests use it).
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achievements.Contains(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            CallbackQueue.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            foreach (var name in unstored)
                CallbackQueue.Post(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = name });
            unstored.Clear();
            return true;
        }
    }

    public static class SteamFriends
    {
        static readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();

        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            richPresence[pchKey] = pchValue;
            return true;
        }

        public static void ClearRichPresence()
        {
            richPresence.Clear();
        }

        // Read-back of the player's own rich presence ("" when the key is not set), for the host and tests.
        public static string GetRichPresence(string pchKey)
        {
            return richPresence.TryGetValue(pchKey, out var value) ? value : "";
        }
    }
}
