/*
 * Keeps level progress and two volume settings in one object, stored as JSON under the PlayerPrefs
 * key GameData.
 */
using UnityEngine;

public class SaveSystem : MonoBehaviour
{
    public static SaveSystem instance;
    [SerializeField] SaveData saveData = new SaveData();
    [System.Serializable]
    public class SaveData
    {
        public int levelProgress;
        public float volumeAll = 100f;
        public float music = 100f;
    }
    void Awake()
    {
        instance = this;
        // Loading in Awake makes the data ready before Start methods, such as CoreController's and
        // VolumeSystem's, read it.
        LoadSavedData();
    }
    public void SetNewLevel(int newLvl)
    {
        // Each setter writes the whole object back immediately.
        saveData.levelProgress = newLvl;
        SavePlayerData();
    }
    public void SetVolumeAll(float v)
    {
        saveData.volumeAll = v;
        SavePlayerData();
    }
    public void SetVolumeMusic(float v)
    {
        saveData.music = v;
        SavePlayerData();
    }
    public float VolumeAll()
    {
        return saveData.volumeAll;
    }
    public float Music()
    {
        return saveData.music;
    }
    public int Level()
    {
        return saveData.levelProgress;
    }
    public void LoadSavedData()
    {
        // With no stored entry, the defaults (progress 0, both volumes 100) are written at once.
        if (PlayerPrefs.HasKey("GameData"))
        {
            saveData = JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString("GameData"));
        }
        else SavePlayerData();
    }
    public void SavePlayerData()
    {
        PlayerPrefs.SetString("GameData", JsonUtility.ToJson(saveData));
        Debug.Log(saveData.ToString());
    }
}
