/*
 * Unlocks Steam achievements for completed levels, using the level number as an index into an
 * Inspector-filled array. An achievement is set only when Steam is initialized, the index is in
 * range, the entry is not marked complete and RequestCurrentStats returns true. StoreStats follows
 * every set or clear, and the complete flag blocks a second unlock of the same entry while this
 * object lives.
 */
using UnityEngine;
/*
 * Achivement mnamge class
 */
public class SteamAchivements : MonoBehaviour {

    public static SteamAchivements instance;

    [SerializeField] LevelCompleteAchievements[] levelCompleteAchievements;

    /// <summary>
    /// Last results of the Steamworks calls, used for logging.
    /// </summary>
    bool isAchievementCleared, isAchievementStatusUpdated, isStatusStored;

    void Awake() {
        instance = this;
    }

    void Start() {
        Debug.Log("STEAM " + SteamManager.Initialized);
    }

    public void GivePlayerLevelCompleteAchievement(int level) { //Grant a new one
        if (SteamManager.Initialized)
        {
            //if achivement can by unlocked
            if (level < levelCompleteAchievements.Length)
            {
                if (levelCompleteAchievements[level] != null && !levelCompleteAchievements[level].complete)
                {
                    if (RequiestState(levelCompleteAchievements[level].achievementName))
                    { //Just in case level editor or other editing

                        SetAchievement(levelCompleteAchievements[level].achievementName);
                        Debug.Log(levelCompleteAchievements[level] + " UNLOCKED!");
                        levelCompleteAchievements[level].complete = true;
                    }
                }
            }
        }
    }

    //Checking bugfix
    bool RequiestState(string achieve) {
        // The result comes only from RequestCurrentStats, whether the request for current stats
        // was accepted.
        return Steamworks.SteamUserStats.RequestCurrentStats();
    }

    void ClearAchievement(string achive) { //if need to restart all achievements
        isAchievementCleared = Steamworks.SteamUserStats.ClearAchievement(achive);
        Debug.Log("Achievement " + achive + " cleared " + isAchievementCleared);
        StoreStats();
    }

    void SetAchievement(string achieve) {
        isAchievementStatusUpdated = Steamworks.SteamUserStats.SetAchievement(achieve);
        StoreStats();
    }

    void StoreStats() {
        isStatusStored = Steamworks.SteamUserStats.StoreStats();
        Debug.Log(isStatusStored + "    Actievements saved status");
    }

    [System.Serializable]
    public class LevelCompleteAchievements {
        public string achievementName;
        public bool complete;
    }
}
