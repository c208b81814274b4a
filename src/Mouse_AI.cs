/*
 * Drives a mouse that reacts only after myAction is complete. If the player is in its room and
 * fully stealthy, it waits scareTimer seconds and then walks to actionPointMove, marking itself
 * complete. If the player is visible there it returns to its start point, and with the player
 * elsewhere it walks to the action point. Once complete, touching a non-stealthy player plays the
 * player's attack animation. After 0.7 s the player is released, giveToPlayer is activated and the
 * mouse disappears.
 */
using UnityEngine;

public class Mouse_AI : MonoBehaviour
{
    public InventoryAction myAction;
    public float scareTimer = 2f;
    public Transform actionPointMove;
    public float movementSpeed = 3f;
    public InventoryElement giveToPlayer;
    public bool completeAll;
    /// <summary>
    /// Captured in Awake from the body: its world position, used as the return target for the whole
    /// object, and its local rotation.
    /// </summary>
    private Vector3 pos, eulers;
    public Room myRoom;

    [SerializeField]
    private Transform body;

    private Animator anim;
    private float animSpeed, currentSpeed;
    /// <summary>
    /// Counts down only after die is set by contact with the player.
    /// </summary>
    private float lifeTimer = 0.7f;
    private bool die;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        pos = body.transform.position;
        eulers = body.localEulerAngles;
    }
    void Update()
    {
        AnimationController();
        if (!completeAll)
        {

            Action();
        }
        else
        {
            if (die)
            {
                lifeTimer -= Time.deltaTime;
            }
            if (lifeTimer <= 0)
            {
                PlayerMovement.instance.MakePlayerStop(false);
                giveToPlayer.ActivateElement();
                gameObject.SetActive(false);
            }
        }
    }
    private void Action()
    {
        if (myAction != null && myAction.IsComplete())
        {
            if (PlayerMovement.instance.PlayerRoom() == myRoom)
            {
                if (PlayerMovement.instance.IsInFullStealth())
                {
                    // scareTimer is never refilled, so stealth time adds up across visits.
                    if (scareTimer > 0)
                    {
                        scareTimer -= Time.deltaTime;
                    }
                    else
                    {
                        if (MoveToDirectPoint(actionPointMove.position))
                        {
                            completeAll = true;
                        }
                    }
                }
                else
                {
                    // On arrival back at the start point the original facing is restored.
                    if (MoveToDirectPoint(pos))
                    {
                        body.localEulerAngles = eulers;
                        
                    }
                }
            }
            else
            {
                MoveToDirectPoint(actionPointMove.position);
            }
        }
    }

    private void AnimationController()
    {
        if (anim != null)
        {
            animSpeed = Mathf.Lerp(animSpeed, currentSpeed, 5 * Time.deltaTime);
            anim.SetFloat("speed", animSpeed);
        }
    }

    private bool MoveToDirectPoint(Vector3 point)
    {
        transform.position = Vector3.MoveTowards(transform.position, point, movementSpeed * Time.deltaTime);
        // Rotation is skipped within 1 unit of the point, so the body does not spin as the gap
        // closes.
        if (Vector3.Distance(transform.position, point) > 1f)
        {
            Rotate(point);
        }

        if (Vector3.Distance(transform.position, point) < 0.05f)
        {
            // currentSpeed feeds the lerped animator speed: 0 on arrival, 1 while moving.
            currentSpeed = 0f;
            return true;
        }
        else
        {
            currentSpeed = 1f;
        }
        return false;
    }
    private void Rotate(Vector3 look)
    {
        // A look target exactly at the world origin is ignored.
        if (look != Vector3.zero && body != null)
        {
            Vector3 rot = Quaternion.LookRotation(look - body.transform.position).eulerAngles;
            body.transform.localEulerAngles = new Vector3(0, rot.y, 0);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        // Only reacts after completeAll; die then starts the lifeTimer countdown in Update.
        if (other.tag == "Player" && !PlayerMovement.instance.IsInFullStealth() && completeAll)
        {
            PlayerMovement.instance.InteractionAnimations("AttackMouse");
            PlayerMovement.instance.MakePlayerStop(true);
            PlayerInteraction.instance.SetInteractionElement(null);
            die = true;
        }
    }
}
