/*
 * Holds the player's end-of-level state and enemy check. At Awake it caches every EnemyNPC_AI in
 * the scene. Unless the player is immortal, it reports whether any awake enemy that can see is in
 * the player's room. Lose and Win stop the timer and set stopAllActions, which PlayerMovement and
 * PlayerInteraction read. Lose hands the camera to the catching enemy and starts its attack; Win
 * plays the dance and shows the win menu two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {

    public bool immortal;
    public static Player instance;
    public EnemyNPC_AI catcher;
    public bool stopAllActions; // for full level complete or level lose
    bool lose;
    bool win; // Need for gameplay action making
    
    /// <summary>
    /// Captured once at Awake, so enemies created later are absent; destroyed ones read as null and
    /// are skipped.
    /// </summary>
    EnemyNPC_AI[] enemies;

    void Awake() {
        instance = this;
        enemies = FindObjectsOfType<EnemyNPC_AI>();
    }

    void Start() {
        // Child audio sources are registered so volume settings cover the player's sounds, then
        // one full volume refresh is applied.
        AudioSource[] sources = transform.GetComponentsInChildren<AudioSource>();
        if(VolumeSystem.instance != null) {
            for (int i = 0; i < sources.Length; i++) {
                VolumeSystem.instance.audioList.Add(sources[i]);
            }
            VolumeSystem.instance.SetVolumeAllValue();
        }
    }

    public void Activate() {
        instance = this;
        // Both Initialize methods are guarded by their own initialized flags, so repeat calls
        // leave them unchanged.
        GetComponent<PlayerMovement>().Initialize();
        GetComponent<PlayerInteraction>().Initialize();
    }

    public bool EnemiesInPlayerRoom() {
        bool found = false;
        if (!immortal)
        {
            if (enemies.Length != 0)
            {
                for (int i = 0; i < enemies.Length; i++)
                {
                    // An enemy counts only if it shares the room, is not asleep and is not
                    // InAngerCantSee; the loop keeps scanning, but found stays true.
                    if (enemies[i] != null && enemies[i].currentRoom == PlayerMovement.instance.PlayerRoom()
                        && !enemies[i].AmISleep() && !enemies[i].InAngerCantSee())
                    {
                        found = true;
                    }
                }
            }
        }
        return found;
    }

    public void Lose(EnemyNPC_AI enemy) { //Level Lose
        if(UIController.instance != null) {
            UIController.instance.pressAction.CloseWindow();
            UIController.instance.progressAction.CloseWindow();
        }
        if(CoreController.instance != null) {
            CoreController.instance.pauseAvalable = false;
        }
        if(TimerTillLose.instance != null) {
            TimerTillLose.instance.StopTimer();
        }
        

        stopAllActions = true;
        catcher = enemy;
        lose = true;
        
        // Stopped so the player cannot walk away during the attack.
        PlayerMovement.instance.MakePlayerStop(true); 
        CameraController.instance.SetTarget(enemy.transform);
        enemy.AttackCat();
    }

    public void Win() { //Level Complete
        if(TimerTillLose.instance != null) {
            TimerTillLose.instance.StopTimer();
        }

        PlayerMovement.instance.Win();
        stopAllActions = true;
        if(CoreController.instance != null) {
            CoreController.instance.LevelComplete();
        }
        if(UIController.instance != null) {
            UIController.instance.gameplayMenu.SetActive(false);
        }
        // The coroutine delays the win menu by 2 seconds, leaving the end scene visible first.
        StartCoroutine(WinRoutine());
    }

    IEnumerator WinRoutine() { //Open win menu by time for ability player check end scene
        yield return new WaitForSeconds(2f);
        win = true;
        if(UIController.instance != null) {
            UIController.instance.WinMenu(true);
            // The cursor is freed only when a UIController exists to show the menu.
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }
}
