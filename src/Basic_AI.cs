/*
 * Drives a non-player character through an ordered list of interaction elements, room by room.
 * Update runs MovementAction, a step machine keyed by movementCount, and then smooths the body's
 * yaw and the animator's speed parameter. For each action the route is computed once into
 * directionDoors and walked from the last entry down. A door's coroutine takes over each crossing
 * and reports back through OpenDoor. Inside the target room the AI walks along the room's AI line
 * to the interaction point and performs the element until DoInteractionAction reports completion;
 * SetNextAction then resets the step state for the next action.
 */
using System.Collections.Generic;
using UnityEngine;

public class Basic_AI : MonoBehaviour
{
    /// <summary>
    /// The sequence indexed by interaction. SetNewActionArray replaces the whole array, and
    /// ChangeActionToAnotherOne swaps single slots in it.
    /// </summary>
    public AI_InteractionElement[] actions;

    /// <summary>
    /// Set by DoInteraction to the element being performed, and cleared by EndInteraction and
    /// SetNewActionArray; the interaction element subclasses read it on this AI.
    /// </summary>
    public AI_InteractionElement currentElement;

    public Room currentRoom;
    [SerializeField]
    protected Transform body;

    public float movementSpeed;
    /// <summary>
    /// Index into actions. It can reach actions.Length when restart is false, and MovementAction
    /// then does nothing.
    /// </summary>
    protected int interaction = 0;
    
    /// <summary>
    /// Filled by SeekRoad and used from the highest index down, so the last entry is the first door
    /// to cross.
    /// </summary>
    public List<Door> directionDoors;
    private Transform target;
    /// <summary>
    /// Index of the door being approached; any negative value means the AI is already in the
    /// action's room.
    /// </summary>
    protected int doorsCount;
    /// <summary>
    /// Current step of MovementAction: 0 to 6 while doors remain, and -2 to 3 inside the target
    /// room.
    /// </summary>
    protected int movementCount;
    /// <summary>
    /// False until the route for the current action has been computed; SetNextAction clears it.
    /// </summary>
    protected bool calculations;
    public bool inAction;
    /// <summary>
    /// True between OpenDoor(false) and OpenDoor(true); EnemyNPC_AI skips player detection while it
    /// is set.
    /// </summary>
    protected bool bisy;
    private Rigidbody rig;
    public bool imSleep;

    /// <summary>
    /// movementEnable gates the whole step machine and is turned off during door crossings;
    /// rotationEnable gates yaw and animation smoothing.
    /// </summary>
    protected bool movementEnable = true, rotationEnable = true;
    /// <summary>
    /// When true, SetNextAction wraps interaction back to 0 after the last action.
    /// </summary>
    private bool restart = true;

    [Header("Visual")]
    public float body_y_rotation;
    public float currentSpeed;
    public float maxSpeed = 1f;
    private float bodyRot, animSpeed;
    protected Animator anim;

    public virtual void Start()
    {
        rig = GetComponent<Rigidbody>();
        anim = GetComponentInChildren<Animator>();
    }
    // Update is called once per frame
    public virtual void Update()
    {
        if (movementEnable)
        {
            MovementAction();
        }
        if (rotationEnable)
        {
            VisualAndAnimationController();
        }
    }

    private void VisualAndAnimationController()
    {
        RotationController();
        AnimationController();
    }

    /// <summary>
    /// Copying the target into bodyRot skips the lerp, so the next RotationController call applies
    /// the full turn at once.
    /// </summary>
    public void SetRotationVectorInstantly(Vector3 target)
    {
        SetRotationVector(target);
        bodyRot = body_y_rotation;
    }
    public void SetRotationVector(Vector3 target)
    {
        // The forward vector runs from target to body, so the yaw is that of a direction pointing
        // away from target.
        Vector3 rot = Quaternion.LookRotation(body.transform.position - target).eulerAngles;
        body_y_rotation = rot.y;
        
    }
    protected void SetRotationVector(float y)
    {
        body_y_rotation = y;
    }

    private void RotationController()
    {
        
        // LerpAngle takes the short way across 0/360. At 60 fps the factor is about 0.083, so each
        // frame covers roughly 8% of the remaining angle.
        bodyRot = Mathf.LerpAngle(bodyRot, body_y_rotation, 5 * Time.deltaTime);
        body.transform.localEulerAngles = new Vector3(0, bodyRot, 0);

    }
    private void AnimationController()
    {
        if (anim != null)
        {
            animSpeed = Mathf.Lerp(animSpeed, currentSpeed, 5 * Time.deltaTime);
            // The check uses currentSpeed, not the lerped value, so after SetSpeed(0) the
            // animation speed drops to zero at once instead of easing out.
            if (currentSpeed < 0.1f)
            {
                animSpeed = 0;
            }
            anim.SetFloat("speed", animSpeed);
        }
    }
    public void SetSpeed(float speed)
    {
        currentSpeed = speed;
    }
    public virtual void PlaySpecificAnimation(string animationName)
    {
        if (anim != null)
        {

            anim.Play(animationName);
        }
    }

    /// <summary>
    /// Copies elements into a new array, so ChangeActionToAnotherOne never writes into the caller's
    /// array. interaction is left untouched; MovementAction notices the new reference and restarts
    /// from the first action.
    /// </summary>
    public void SetNewActionArray(AI_InteractionElement[] elements, bool restartLoop)
    {
        currentElement = null;
        restart = restartLoop;
        actions = new AI_InteractionElement[elements.Length];
        for (int i = 0; i < elements.Length; i++)
        {
            actions[i] = elements[i];
        }
    }

    private void MovementAction()
    {
        // An empty sequence, or one finished without restart, leaves the AI standing still.
        if (actions.Length == 0 || interaction >= actions.Length)
            return;

        AI_InteractionElement current = actions[interaction];

        if (!calculations)
        {

            directionDoors.Clear();
            SeekRoad(currentRoom, current.room);
            // With three doors this gives 2, so the walk starts at directionDoors[2]. An empty
            // list gives -1 and goes straight to the in-room steps.
            doorsCount = directionDoors.Count - 1;//Discount
            calculations = true;

        }

        // Door steps: line point nearest the AI, walk there, line point nearest the door, walk,
        // the door's spawnZone, walk, then cross. Move advances movementCount on arrival, so each
        // walk step ends by itself.
        if (doorsCount >= 0)
        {
            switch (movementCount)
            {
                case 0://Розташування точки для проходу до дверей

                    target = directionDoors[doorsCount].myRoom.GetClosestAILinePoint(transform);
                    SetRotationVectorInstantly(target.position);

                    movementCount++;
                    break;

                case 1://Перетин до точки проходу

                    Move(target);

                    break;

                case 2://Перехід до дверей (розташування точки)

                    target = directionDoors[doorsCount].myRoom.GetClosestAILinePoint(directionDoors[doorsCount].transform);
                    SetRotationVector(directionDoors[doorsCount].transform.position);
                    movementCount++;

                    break;

                case 3://Перехід до дверей

                    SetRotationVector(directionDoors[doorsCount].transform.position);
                    Move(target);

                    break;

                case 4://Розташування біля дверей

                    target = directionDoors[doorsCount].spawnZone;
                    movementCount++;

                    break;

                case 5://Перехід до дверей

                    SetRotationVector(target.position);
                    Move(target);

                    break;

                case 6://Пройти через двері

                    // Movement is disabled inside MoveToNextRoom, so this step runs once;
                    // OpenDoor(true) later resets movementCount.
                    MoveToNextRoom(directionDoors[doorsCount]);

                    break;
            }
        }
        else
        {
            // In-room steps: -2 and -1 step onto the room's AI line after a door, 0 and 1 walk
            // along it, 2 walks straight to the interaction point, and 3 performs the interaction.
            switch (movementCount)
            {
                case -2://Точка виходу з дверей

                    target = currentRoom.GetClosestAILinePoint(transform);

                    movementCount++;
                    break;

                case -1://Перехід до обраної точки

                    SetRotationVector(target.position);
                    Move(target);

                    break;

                case 0://Точка входу у кімнату

                    // GetInteractionData(this) resolves the element meant for this AI, so
                    // composite elements can hand each AI a different sub-element.
                    target = currentRoom.GetClosestAILinePoint(current.GetInteractionData(this).closestPoint);

                    movementCount++;
                    break;

                case 1://Перехід до обраної точки

                    SetRotationVector(target.position);
                    Move(target);

                    break;

                case 2://Перехід у потрібну точку

                    SetRotationVector(current.GetInteractionData(this).closestPoint.position);

                    if (MoveToDirectPoint(current.GetInteractionData(this).closestPoint))
                    {
                        // Lets shared elements record that this AI has arrived; step 3 then waits
                        // on CanIStartAction.
                        current.AIReachPosition(this);
                        movementCount++;
                    }
                    break;

                case 3:

                    if (current.CanIStartAction())
                    {
                        // Keeps the current array reference, so the code can tell whether
                        // DoInteractionAction replaced actions through SetNewActionArray.
                        AI_InteractionElement[] running = actions;
                        if (current.GetInteractionData(this).DoInteractionAction())
                        {
                            EndInteraction(current.GetInteractionData(this));
                           
                            current.ResetCount();

                            // ResetCount runs before the advance, so shared elements can count
                            // finished AIs.
                            SetNextAction(actions != running);//A new action array starts at its first action
                        }
                        else
                        {
                           

                            if (current.CanIStartAction())
                            {
                                // inAction makes the start animation, animator bool, yaw and stop
                                // happen once per action, while DoInteraction repeats every frame.
                                if (!inAction)
                                {
                                    PlaySpecificAnimation(current.GetInteractionData(this).animationName);
                                    SetAnimBool(current.GetInteractionData(this));

                                    SetRotationVector(current.GetInteractionData(this).yRotation);
                                    SetSpeed(0);

                                    inAction = true;
                                }

                                DoInteraction(current.GetInteractionData(this));
                            }
                        }
                    }
                    else
                    {
                        // While the element refuses to start, the AI stands facing the element's
                        // yRotation.
                        SetSpeed(0);
                        SetRotationVector(current.GetInteractionData(this).yRotation);
                    }
                    break;

            }
        }
    }

    private void SetAnimBool(AI_InteractionElement action)
    {
        if (anim != null)
            anim.SetBool(action.setBool.boolName, action.setBool.active);
    }

    /// <summary>
    /// Skips the walk: doorsCount -1 selects the in-room branch, and step 3 starts the interaction
    /// on the next frame.
    /// </summary>
    protected void DestinationReached()
    {
        doorsCount = -1;
        movementCount = 3;
    }

    private void Move(Transform target)
    {
        if (MoveToDirectPoint(target))
        {
            movementCount++;
        }
    }

    /// <summary>
    /// With an empty array this returns true, since interaction 0 is greater than -1.
    /// </summary>
    public bool InteractionsComplete()//Чи готова послідовність дій
    {
        if (interaction > actions.Length - 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// For example, with three actions and interaction 2: restart false gives 3 and the AI idles,
    /// while restart true wraps it to 0.
    /// </summary>
    public void SetNextAction(bool resetInteraciton = false)
    {
        if (!resetInteraciton)
        {
            interaction++;
        }
        else
        {
            interaction = 0;
        }
        movementCount = 0;
        calculations = false;
        movementEnable = true;
        inAction = false;

        if (interaction > actions.Length - 1 && restart)
        {
            interaction = 0;
        }
    }

    /// <summary>
    /// Runs every frame during step 3, so Activate(true) is called repeatedly; the body is hidden
    /// only while it is still active.
    /// </summary>
    private void DoInteraction(AI_InteractionElement element)
    {
        if (anim != null)
            anim.ResetTrigger("return");
        currentElement = element;

        element.action.Activate(true);

        if (element.action.hideBody && body.gameObject.activeInHierarchy)
        {
            body.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Fires the animator's "return" trigger and clears the sleep flag. With a null element it only
    /// clears state; otherwise it shows a hidden body again, deactivates the action and calls
    /// ChangeLG.
    /// </summary>
    protected void EndInteraction(AI_InteractionElement element)
    {
        currentElement = null;
        if (anim != null)
        {
            anim.SetTrigger("return");
        }
        imSleep = false;


        if (element != null)
        {
            if (element.action.hideBody)
            {
                body.gameObject.SetActive(true);
            }
           
            element.action.Activate(false);
            element.ChangeLG();
        }
    }
    /// <summary>
    /// Ends the element at the current index without advancing interaction; an out-of-range index
    /// does nothing.
    /// </summary>
    public virtual void EndInteractionImmidiadly()
    {
        if (interaction < actions.Length)
            EndInteraction(actions[interaction]);
    }


    /// <summary>
    /// Always sets speed to maxSpeed, even on arrival, so callers that stop must call SetSpeed(0)
    /// afterwards. With movementSpeed 2 at 60 fps each frame covers about 0.033 units; arrival
    /// counts below 0.05.
    /// </summary>
    protected bool MoveToDirectPoint(Transform point)
    {
        SetSpeed(maxSpeed);
        transform.position = Vector3.MoveTowards(transform.position, point.position, movementSpeed * Time.deltaTime);
        if (Vector3.Distance(transform.position, point.position) < 0.05f)
        {

            return true;

        }
        return false;
    }

    /// <summary>
    /// Inside one room no door search runs; step -2 puts the AI onto the room's AI line. Otherwise
    /// start.doors[0] is passed as the first door to search from.
    /// </summary>
    private void SeekRoad(Room start, Room end)
    {
        if (start != end)
        {
            start.CalculateDoorDirections(start, end, start.doors[0], ref directionDoors);
        }
        else
        {
            movementCount = -2;
        }
    }

    private void MoveToNextRoom(Door door)
    {
        // Pauses the step machine at step 6 until OpenDoor(true) turns it back on.
        movementEnable = false;

        bool activeDoor = false;
        // A coroutine cannot be started on an inactive GameObject, so the door is activated first,
        // and the coroutine is told that this happened.
        if (!door.isActiveAndEnabled)
        {
            activeDoor = true;
            door.gameObject.SetActive(true);
        }
        door.StartCoroutine(door.GetAIToBrotherDoor(this, activeDoor));
    }
    
    /// <summary>
    /// Called with false when a door crossing begins and with true when it ends.
    /// </summary>
    public void OpenDoor(bool complete)
    {
        if (!complete)
        {
            bisy = true;
            SetSpeed(0f);
            //Play anim
            PlaySpecificAnimation("Open Door");
        }
        else
        {
            bisy = false;
            // Moves to the next door in the route; past the last door, step -2 puts the AI onto
            // the new room's AI line.
            doorsCount--;//Перехід у нову кімнату
            movementCount = 0;
            if (doorsCount < 0)
            {
                movementCount = -2;
            }
            movementEnable = true;//Повторний рух
        }
    }

    /// <summary>
    /// Matches on the data each slot resolves to for this AI, not on the slot itself, and replaces
    /// only the first match.
    /// </summary>
    public void ChangeActionToAnotherOne(AI_InteractionElement oldOne, AI_InteractionElement newOne)
    {
        if (actions.Length != 0)
        {
            for (int i = 0; i < actions.Length; i++)
            {
                if (actions[i].GetInteractionData(this) == oldOne)
                {
                    actions[i] = newOne;
                    break;
                }
            }
        }
    }

    
}
