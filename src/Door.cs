/*
 * Moves the player or an AI between two linked doors in different rooms. The player's path first
 * checks that the player can move, has no enemies in the room, the game isn't paused and no
 * transit is running. GetPlayerToBrotherDoor then plays the door animation and sounds and, after
 * about 0.45 seconds, hands the player to the brother door's room. AI use GetAIToBrotherDoor,
 * which teleports them to the brother door's spawn zone. The open sprites on both sides are
 * toggled together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Door : InteractionElement
{
    /// <summary>
    /// Set in Awake from the nearest parent Room.
    /// </summary>
    [HideInInspector] public Room myRoom;
    [Header("Door Visual")]
    [SerializeField] SpriteRenderer open_mySide;
    [SerializeField] SpriteRenderer open_fromBrotherSide;
    [Header("Sound")]
    [SerializeField] AudioClip openDoor, closeDoor;
    [Header("AI")]
    public Transform startRotation;
    /// <summary>
    /// First child transform, where arrivals through the brother door are placed; each door needs
    /// at least one child.
    /// </summary>
    [HideInInspector] public Transform spawnZone;
    [Space(10)]
    public Door brotherDoor;
    bool inAction;

    void Awake()
    {
        myRoom = GetComponentInParent<Room>();
        spawnZone = transform.GetChild(0);
        open_mySide.enabled = false;
        open_fromBrotherSide.enabled = false;
        source = GetComponent<AudioSource>();
    }
    public override void ActivateElement()
    {
        if (PlayerMovement.instance.CanMove())
        {
            OpenDoor();
        }
    }
    void OpenDoor()
    {
        Debug.Log(PlayerMovement.instance +" "+Player.instance.stopAllActions + " " + Player.instance.EnemiesInPlayerRoom());
        if (PlayerMovement.instance != null)
        {
            // Blocked while actions are stopped or enemies share the player's room.
            if (Player.instance.stopAllActions == false && Player.instance.EnemiesInPlayerRoom() == false)  
            {
                Debug.Log(gameObject.name + " "+brotherDoor);
                if (CoreController.instance != null && CoreController.instance.gameOnPause == true) return;
                Debug.Log(gameObject.name + " " + brotherDoor);
                if (brotherDoor != null)
                {
                    Debug.Log(gameObject.name + " " + brotherDoor);
                    // Prevents a second press from starting another transit;
                    // GetPlayerToBrotherDoor resets it at the end.
                    if (inAction == false)
                    {
                        StartCoroutine(GetPlayerToBrotherDoor());
                        inAction = true;
                    }
                }
            }
        }
    }
    void DoorVisualControl(bool open)
    {
        open_mySide.enabled = open;
        // Reads brotherDoor, so callers need a linked door.
        brotherDoor.open_fromBrotherSide.enabled = open;
    }
    public override void OnTriggerStay(Collider other)
    {
        // Base trigger handling runs only if the partner exists and is active, so a disabled
        // partner hides this door's interaction.
        if (brotherDoor != null && brotherDoor.isActiveAndEnabled)
        {
            base.OnTriggerStay(other);
        }
    }
    public IEnumerator GetAIToBrotherDoor(Basic_AI ai, bool wasClosed)
    {
        // The AI is held with OpenDoor(false) and released with OpenDoor(true) after it moves,
        // 0.55 seconds of scaled time later; this path does not use inAction.
        ai.OpenDoor(false);
        yield return new WaitForSeconds(0.3f);
        DoorVisualControl(true);
        source.clip = openDoor;
        source.Play();
        yield return new WaitForSeconds(0.25f);
        brotherDoor.source.clip = closeDoor;
        brotherDoor.source.Play();
        ai.transform.position = brotherDoor.spawnZone.position;
        // The room is updated together with the position so the AI's logic sees where it now is.
        ai.currentRoom = brotherDoor.myRoom;
        ai.OpenDoor(true);
        DoorVisualControl(false);
        // A door marked as closed switches itself off after the AI passes.
        if (wasClosed)
        {
            gameObject.SetActive(false);
        }
    }
    IEnumerator GetPlayerToBrotherDoor()
    {
        Debug.Log(gameObject.name + " Opened");

        if (UIController.instance != null)
        {
            UIController.instance.pressAction.CloseWindow();
        }
        // The player is frozen and animated for the transit, and everything is released together
        // once the player has moved.
        PlayerInteraction.instance.MakeVisualAction(true);
        PlayerMovement.instance.MakePlayerStop(true);
        PlayerMovement.instance.InteractionAnimations("Door");
        yield return new WaitForSeconds(0.2f);
        DoorVisualControl(true);
        source.clip = openDoor;
        source.Play();
        yield return new WaitForSeconds(0.25f);
        brotherDoor.source.clip = closeDoor;
        brotherDoor.source.Play();
        PlayerMovement.instance.MakePlayerStop(false);
        PlayerMovement.instance.SetNewRoomThrowDoor(brotherDoor.myRoom, brotherDoor);
        PlayerInteraction.instance.MakeVisualAction(false);
        PlayerInteraction.instance.StopAction();
        DoorVisualControl(false);
        inAction = false;
        
    }
}
