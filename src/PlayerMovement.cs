/*
 * Moves the player's Rigidbody each physics step on the X/Y plane from keyboard axes or an
 * on-screen joystick. It smooths the input, clamps the position to the current room's bounds, and
 * cancels a step when a short ray ahead hits a collider tagged "Blockator". Door transitions set
 * new bounds and teleport the player, and the next step only re-applies that position. Other
 * methods play animator states for interactions, winning and being caught, and expose the active
 * and fullStealth flags that other scripts read.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour {

    public static PlayerMovement instance;
    Rigidbody rig;

    [Header("Preferences")]
    [SerializeField] Vector2 minMaxX;
    [SerializeField] Vector2 minMaxY;
    [SerializeField] Room currentRoom; // Current Room
    [SerializeField] bool fullStealth; //Stealth zone

    [Header ("Controller")]
    [SerializeField] bool active;
    [SerializeField] float speed;

    /// <summary>
    /// Raw input for this step; PlayerMakeSomeMovement reads it.
    /// </summary>
    Vector2 movement;

    [Header("Smooth")]
    [SerializeField] float smoothSpeed;
    /// <summary>
    /// Smoothed input that eases toward movement; it is what actually moves and rotates the body.
    /// </summary>
    [SerializeField] Vector2 move; //vector2 for horizontal|vertical

    [Header("Direction")]
    public Transform body;
    [SerializeField] float smoothRotation;
    bool rotate = true;

    [Header("Animation")]
    [SerializeField] Animator anim;
    float animSpeed;
    [SerializeField]bool stealthMovement;

    bool assMovement;

    bool initialized;
    /// <summary>
    /// Set by a door teleport so that the next Control call only re-applies the position and skips
    /// movement for that step.
    /// </summary>
    bool bugFixRequired;
    Vector3 pos;

    void Awake() {
        Initialize();
    }

    void FixedUpdate() {
        if (!Player.instance.stopAllActions && !CameraController.instance.FreeCameraEnable()) { //main function
            Control();
        }
    }

    public void Initialize()
    {
        if (!initialized)
        {
            instance = this;
            // currentRoom must be assigned in the Inspector; its bounds become the first clamp
            // range.
            currentRoom.InitializeRoom();
            SetStartRoom(currentRoom); // Set start sizes for movement from a starting room at a level

            rig = GetComponent<Rigidbody>();
            anim = GetComponentInChildren<Animator>();

            // Divided once, thanks to the initialized guard; e.g. an Inspector speed of 40 becomes
            // 5 units per second at full input.
            speed /= 8;

            initialized = true;
        }
    }

    public void UseStealthAbility(bool hide) {
        body.gameObject.SetActive(!hide);
        fullStealth = hide;
    }

    //other
    public bool CanMove() {
        return active;
    }

    public void MakePlayerStop(bool stop) {
        active = !stop;
    }

    public void MakePlayerRotate(bool rotate)
    {
        this.rotate = rotate;
    }

    public bool PlayerMakeSomeMovement() {
        if (CameraController.instance.FreeCameraEnable())
        {
            return false;
        }
        else
        {
            // Any axis beyond ±0.1 counts; e.g. (0.05, -0.2) returns true.
            if (movement.x > 0.1f || movement.x < -0.1f || movement.y > 0.1f || movement.y < -0.1f)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    void Control() { //all movement
        // The step after a teleport applies no smoothed motion at the new spot.
        if (bugFixRequired) { 
            PermanentTeleportBugFix();
            bugFixRequired = false;
            return;
        }

        movement.x = Input.GetAxisRaw("Horizontal");
        movement.y = Input.GetAxisRaw("Vertical");
        Joystick joystick = PawButton.instance != null ? PawButton.instance.joystick : null;
        // Any nonzero joystick input replaces the keyboard input for this step.
        if (joystick != null && (joystick.Horizontal != 0 || joystick.Vertical != 0))
        {
            movement = new Vector2(joystick.Horizontal, joystick.Vertical);
        }

        // Lerp factor is smoothSpeed×deltaTime; e.g. smoothSpeed 10 at 0.02 s closes 20% of the
        // gap per step, so move goes 0, 0.2, 0.36 toward 1.
        move.x = ToOne(move.x, movement.x, smoothSpeed);
        move.y = ToOne(move.y, movement.y, smoothSpeed);

        if (active) {
            AnimationControl(movement);
        }
        else {
            // While inactive, move is zeroed, so the body holds still and the animation eases to
            // idle.
            move = Vector3.zero;
            AnimationControl(move);
        }

        Vector3 pos = rig.position;

        // The current position is clamped before the step is added, so the player can pass a bound
        // by at most one step; e.g. with X bounds (-5,5), x 5.1 is pulled back to 5 on the next
        // step.
        pos.y = ControlOfMinMaxYMovement(pos.y, minMaxY); //pos for smooth move
        pos.x = ControlOfMinMaxYMovement(pos.x, minMaxX); //pos for smooth move

        Vector3 movePos = pos + (Vector3)move * speed * Time.fixedDeltaTime;
        Vector3 nextVect = move;

        RaycastHit hit;
        Debug.DrawRay(rig.position, nextVect * 3f, Color.black);
        // Ray from the player along move, 3×|move| long; e.g. full input (1,0) checks 3 units
        // ahead, and a Blockator hit keeps the player in place for this step.
        if (Physics.Raycast(new Ray(rig.position, nextVect), out hit, nextVect.magnitude*3f))
        {
            if(hit.collider.tag == "Blockator") {
                movePos = rig.position;
            }
        }

        rig.MovePosition(movePos);
        if (rotate)
        {
            Rotate(move);
        }
    }

    void AnimationControl(Vector2 movement) { //animation
        // Animator speed eases toward the input magnitude at a fixed rate of 15.
        animSpeed = ToOne(animSpeed, movement.magnitude, 15);
        anim.SetFloat("speed", animSpeed);
        anim.SetBool("stealth", stealthMovement);
    }

    public void Win() { //if player complete level
        PlayerInteraction.instance.Win();
        body.transform.localEulerAngles = new Vector3(0, 90, 0);
        anim.Play("Dance");
    }

    public void CatchReaction(EnemyNPC_AI executor) { //if player lose and stay at the scene
        Player.instance.stopAllActions = true;
        anim.Play("Fear");

        // Only the yaw of the look rotation is used, shifted by -90 degrees.
        Vector3 newRot = Quaternion.LookRotation(executor.transform.position - transform.position).eulerAngles;
        newRot.y -= 90;

        body.transform.localEulerAngles = new Vector3(0, newRot.y, 0);
    }

    public void GreenMile(Transform pos, EnemyNPC_AI executor) { // If player lose and animation found - need to attack him to open full scene
        // Each call advances one step toward pos until it is within 1 unit, measured on x and y
        // only, then faces the executor and idles.
        if (Vector2.Distance(transform.position, pos.position) > 1f)
        {
            Vector3 newRot = Quaternion.LookRotation(pos.position - transform.position).eulerAngles;
            newRot.y -= 90;
            body.transform.localEulerAngles = new Vector3(0, newRot.y, 0);

            transform.position = Vector3.MoveTowards(transform.position, pos.position, speed * Time.fixedDeltaTime);
            anim.SetFloat("speed", 1f);
        }
        else
        {
            Vector3 newRot = Quaternion.LookRotation(executor.transform.position - transform.position).eulerAngles;
            newRot.y -= 90;
            body.transform.localEulerAngles = new Vector3(0, newRot.y, 0);
            anim.SetFloat("speed", 0f);
        }
    }

    public void Execution(EnemyNPC_AI executor) { //if player lose and  animation found
        Vector3 newRot = Quaternion.LookRotation(executor.transform.position - transform.position).eulerAngles;
        newRot.y += 90;
        anim.SetFloat("speed", 0f);
        // A catAttackTimer of 4 or more plays the OldMan attack; anything lower plays the Dog
        // attack.
        if (executor.catAttackTimer >= 4f)
        {
            anim.Play("Cat_Attacked_OldMan");
        }
        else
        {
            anim.Play("Cat_Attacked_Dog");
        }
    }

    public void InteractionAnimations(string action) { //if player do any action by Player Interaction class
        switch (action) {
            case "Door":
                anim.SetTrigger("OpenDoor");
                break;

            case "AttackMouse":
                anim.Play("AttackMouse");
                break;

            case "Shit":
                anim.Play("Shit");
                break;

            case "Paw":
                anim.Play("Paw");
                break;

            // Unknown action strings play nothing.
            default:
                break;
        }
    }

    void Rotate(Vector3 look) { //player rotation towards the look
        if (look != Vector3.zero && body != null)
        {
            // Angle is atan2(-y, x) in degrees; e.g. move (1,0) gives 0 and (0,1) gives -90. A
            // zero vector is skipped, so the body keeps its last facing.
            float angle = Mathf.Atan2(-look.y, look.x) * Mathf.Rad2Deg;
            body.transform.localEulerAngles = new Vector3(0, angle, 0);
        }
    }

    /// <summary>
    /// Clamps any value into [pair.x, pair.y] and is used for both X and Y; e.g. 7 with (-5,5)
    /// returns 5.
    /// </summary>
    public static float ControlOfMinMaxYMovement(float currentY,Vector2 minMaxY) { //control for smooth pos x|y for player
        if (currentY < minMaxY.x)
        {
            currentY = minMaxY.x;
        }
        else if (currentY > minMaxY.y)
        {
            currentY = minMaxY.y;
        }

        return currentY;
    }

    float ToOne(float current, float required, float smooth) { //just smooth value
        current = Mathf.Lerp(current, required, smooth * Time.deltaTime);
        return current;
    }

    //settings for room creation and block audio sources - sound
    public void SetRoomDimentions(Vector2 x, Vector2 y) {
        minMaxX = x;
        minMaxY = y;
    }

    public void SetStartRoom(Room room) {
        currentRoom = room;
        SetRoomDimentions(room.X_dimention, room.Y_dimention);        
    }

    /// <summary>
    /// New bounds are set before the teleport, and the position is also stored so Control
    /// re-applies it on the next physics step.
    /// </summary>
    public void SetNewRoomThrowDoor(Room room, Door door) { //for teleport player to a neighbored room
        currentRoom = room;
        SetRoomDimentions(room.X_dimention, room.Y_dimention);
        transform.position = door.spawnZone.position;

        pos = door.spawnZone.position;
        bugFixRequired = true;
    }

    public void PermanentTeleportBugFix() { //bugfixer just in case
        transform.position = pos;
    }

    public Room PlayerRoom() {
        return currentRoom;
    }

    public void GetPlayerInFullStealth(bool stealth) {
        // Sets the same flag as UseStealthAbility, but leaves the body visible.
        fullStealth = stealth;
    }

    public bool IsInFullStealth() {
        return fullStealth;
    }
}
