// Stand-in for Steam (Steamworks.NET and its SteamManager), a licence and sign-in service that is not
// rebuilt here: Steam never runs, so it is never initialized and every stats call refuses.

/// <summary>Steam's start-up state: always false here, as Steam never runs.</summary>
public static class SteamManager
{
    public static bool Initialized => false;
}

namespace Steamworks
{
    /// <summary>Steam's achievements and stats: every call refuses (returns false).</summary>
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool SetAchievement(string pchName) => false;
        public static bool ClearAchievement(string pchName) => false;
        public static bool StoreStats() => false;
    }
}
