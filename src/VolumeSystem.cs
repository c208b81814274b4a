/*
 * Applies two volume settings on a 0–100 scale: one to every tracked AudioSource and one to a
 * single music source. Start loads both from SaveSystem, sets the menu music and calls
 * CreateAndSetAudio. That method gathers the active sources into audioList and moves any on a
 * DontStopVolume object into the music slot. The setters save and reapply the values, and
 * AudioOnPause stops the tracked non-music sources.
 */
using System.Collections.Generic;
using UnityEngine;

public class VolumeSystem : MonoBehaviour
{
    public static VolumeSystem instance;
    [SerializeField]
    float volumeValueAll = 100;
    [SerializeField]
    float volumeValueMusic = 100;

    /// <summary>
    /// Grows on each CreateAndSetAudio call; entries from unloaded scenes compare equal to null and
    /// are skipped everywhere.
    /// </summary>
    public List<AudioSource> audioList;
    AudioSource music;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        if (SaveSystem.instance != null)
        {
            volumeValueAll = SaveSystem.instance.VolumeAll();
            volumeValueMusic = SaveSystem.instance.Music();
            if (CoreController.instance != null && CoreController.instance.menuMusic != null)
            {
                // Stored values are percentages; 50 becomes a volume of 0.5.
                CoreController.instance.menuMusic.volume = volumeValueMusic / 100f;
            }
        }
        CreateAndSetAudio();
    }
    public void SetVolumeAll(float newValue)
    {
        volumeValueAll = newValue;
        if (SaveSystem.instance != null)
        {
            SaveSystem.instance.SetVolumeAll(volumeValueAll);
        }
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        SetVolumeAllValue();
    }
    public void SetVolumeMusic(float newValue)
    {
        volumeValueMusic = newValue;
        if (SaveSystem.instance != null)
        {
            SaveSystem.instance.SetVolumeMusic(volumeValueMusic);
        }
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        SetMusicValue();
    }
    public float GetVolumeAllValue()
    {
        return volumeValueAll;
    }
    public float GetVolumeMusicValue()
    {
        return volumeValueMusic;
    }
    public void CreateAndSetAudio()
    {
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        for (int i = 0; i < sources.Length; i++)
        {
            // Sources are appended and never cleared, so the same source can appear more than
            // once.
            audioList.Add(sources[i]);
        }
        for (int i = 0; i < audioList.Count; i++)
        {
            if (audioList[i] != null && audioList[i].GetComponent<DontStopVolume>() != null)
            {
                music = audioList[i];
                // Nulling the slot keeps SetVolumeAllValue off the music source; with several
                // marked sources, the last one found wins.
                audioList[i] = null;
            }
        }
        if (GetComponent<AudioSource>() != null)
        {
            audioList.Add(GetComponent<AudioSource>());
        }
        SetVolumeAllValue();
        SetMusicValue();
    }
    public void AudioOnPause()
    {
        for (int i = 0; i < audioList.Count; i++)
        {
            if (audioList[i] != null)
            {
                if (audioList[i].GetComponent<DontStopVolume>() == null)
                {
                    audioList[i].Stop();
                }
                else
                {
                    // Marked sources still in the list are moved to the music slot instead of
                    // being stopped.
                    music = audioList[i];
                    audioList[i] = null;
                }
            }
        }
    }
    public void SetVolumeAllValue()
    {
        for (int i = 0; i < audioList.Count; i++)
        {
            if (audioList[i] != null)
            {
                audioList[i].volume = volumeValueAll / 100f;
            }
        }
    }
    public void SetMusicValue()
    {
        if (music != null) music.volume = volumeValueMusic / 100f;
    }
}
