/*
 * Extends the scheduled AI with player detection and reactions. Each frame after movement, if the
 * player shares this AI's room without full stealth, a short countdown runs and then calls
 * Player.instance.Lose. A reported broken element starts AngerRoutine, which stops scheduled
 * movement, walks to the element's anger point, plays an anger animation, may repair the element
 * and then resumes. AttackCat cancels any routine and runs a chase that ends in the execution pose
 * and the lose menu. Both routines pause the step machine through movementEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyNPC_AI : Basic_AI
{
    [Header("Player Lose Factor")]
    [SerializeField]
    private Transform catAnimPos;
    /// <summary>
    /// catSave counts down from catSaveTimer while the AI can see the player: 0.5 s, about 30
    /// frames at 60 fps.
    /// </summary>
    private float catSaveTimer = 0.5f, catSave;

    [SerializeField]
    private float deathBlow_y = -90f;
    [SerializeField]
    private float angerTimer = 8f;
    public float catAttackTimer = 4f;
    private bool brokenElementDetected;

    [SerializeField]
    private int angerCount;


    public override void Start()
    {
        base.Start();
        catSave = catSaveTimer;
    }

    public override void Update()
    {
        base.Update();
        ControlOfCatRoomPosition();
    }

    public virtual void BrokenElementDetected(Destruction element)
    {
        // alreadyDetected on the element means only the first AI that reports it reacts;
        // brokenElementDetected ignores further reports while angry.
        if (!brokenElementDetected && !element.alreadyDetected)
        {
            element.alreadyDetected = true;
            brokenElementDetected = true;
            movementEnable = false;
            StartCoroutine(AngerRoutine(element));
        }
    }
    /// <summary>
    /// StopAllCoroutines also stops an attack in progress, not only the anger routine.
    /// </summary>
    public override void EndInteractionImmidiadly()
    {
        if (brokenElementDetected)
        {
            StopAllCoroutines();
            brokenElementDetected = false;
            PlaySpecificAnimation("Movement_Normal");
        }
        base.EndInteractionImmidiadly();
    }

    /// <summary>
    /// Measures the 2D distance from the body to the current action's point; under 3 units, or with
    /// a finished sequence, the walk is skipped.
    /// </summary>
    private bool AmITooCloseToMyTarget()
    {
        if (interaction >= actions.Length)
        {
            return true;
        }
        if (Vector2.Distance(body.transform.position, actions[interaction].GetInteractionData(this).closestPoint.position) < 3f)
        {
            return true;
        }
        return false;
    }

    public virtual void ControlOfCatRoomPosition()
    {
        // No detection runs while asleep, without a player, or while movement is disabled, for
        // example during anger or a door crossing.
        if (!imSleep && Player.instance != null && movementEnable)
        {

            // Once the player stops all actions, this AI freezes, and nothing here re-enables it.
            if (Player.instance.isActiveAndEnabled && Player.instance.stopAllActions)
            {
                movementEnable = false;
                SetSpeed(0);
            }
            else
            if (!bisy)
            {

                if (Player.instance.catcher == null)
                {
                    if (PlayerMovement.instance.PlayerRoom() == currentRoom && !PlayerMovement.instance.IsInFullStealth())
                    {
                        if (!Player.instance.immortal)
                        {
                            catSave -= Time.deltaTime;
                        }
                        // Immortality only pauses the countdown; if catSave already reached zero,
                        // Lose is still called.
                        if (catSave <= 0)
                        {
                            Player.instance.Lose(this);
                        }
                    }
                    else if (catSave != catSaveTimer)
                    {
                        // Leaving the room or entering full stealth refills the full countdown.
                        catSave = catSaveTimer;
                    }
                }
                else if (Player.instance.catcher != this)
                {
                    // When another AI has caught the player, this one stands still.
                    movementEnable = false;
                    SetSpeed(0);
                }
            }
        }
    }

    /// <summary>
    /// An element that does not allow seeing the cat counts as sleep, even when imSleep is false.
    /// </summary>
    public bool AmISleep()
    {
        if (currentElement != null)
        {
            if (!currentElement.canSeeCatOnAction)
            {
                return true;
            }
        }
        return imSleep;
    }

    public bool InAngerCantSee()
    {
        return brokenElementDetected;
    }

    public override void PlaySpecificAnimation(string animationName)
    {
        base.PlaySpecificAnimation(animationName);
        // imSleep follows the last animation played: only "Sleep" sets it, and any other name
        // clears it.
        if (animationName == "Sleep")
        {
            imSleep = true;
        }
        else
        {
            imSleep = false;
        }
    }

    public void AttackCat()
    {
        StopAllCoroutines();
        movementEnable = false;
        StartCoroutine(AttackCatRoutine());
    }
    public int AngerCount()
    {
        return angerCount;
    }

    private IEnumerator AttackCatRoutine()
    {
        if (anim != null)
        {
            anim.SetTrigger("return");
            anim.SetFloat("speed", 1);
            anim.SetBool("angry", true);
        }

        Transform point = PlayerMovement.instance.PlayerRoom().GetClosestAILinePoint(PlayerMovement.instance.transform);
        SetSpeed(maxSpeed);

        PlayerInteraction.instance.ActivateDestructionSystem(false, null);
        PlayerMovement.instance.CatchReaction(this);

        // Every fixed update the player is pulled toward the line point while the AI moves at the
        // player. The loop ends within 2 units, in 2D, of a spot 2 units opposite the player
        // body's right.
        do
        {
            PlayerMovement.instance.GreenMile(point, this);
            SetRotationVector(Player.instance.transform.position);
            MoveToDirectPoint(Player.instance.transform);
            yield return new WaitForFixedUpdate();

        } while (Vector2.Distance(transform.position, (PlayerMovement.instance.body.transform.position - PlayerMovement.instance.body.transform.right * 2)) > 2f);

        // Turning rotation off keeps smoothing from overwriting the fixed death-blow yaw.
        rotationEnable = false;
        transform.position = point.position;
        body.transform.eulerAngles = new Vector3(0, deathBlow_y, 0);
        if (catAnimPos != null)
        {
            PlayerMovement.instance.transform.position = catAnimPos.position;
            PlayerMovement.instance.body.transform.localEulerAngles = new Vector3(0, 0, 0);
        }

        PlayerMovement.instance.Execution(this);
        PlaySpecificAnimation("Attack");
        if (anim != null)
            anim.SetFloat("speed", 0);
        yield return new WaitForSeconds(catAttackTimer);


        // After catAttackTimer seconds the lose menu opens, and the cursor is shown and unlocked.
        if (UIController.instance != null)
            UIController.instance.LoseMenu(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

    }
    private IEnumerator AngerRoutine(Destruction element)
    {
        SetSpeed(0f);
        if (anim != null)
            anim.ResetTrigger("return");
        yield return new WaitForSeconds(0.5f);
        do
        {
            SetRotationVector(element.angerPoint.position);

            yield return new WaitForFixedUpdate();
        } while (!MoveToDirectPoint(element.angerPoint));

        // At the anger point the AI faces the element's AI_yRotation and stops.
        SetRotationVector(element.AI_yRotation);
        SetSpeed(0f);

        // Repairable elements play "Anger" and are fixed afterwards; the others play "Anger_Loop".
        if (element.canBeRepair)
        {
            PlaySpecificAnimation("Anger");
        }
        else
        {
            PlaySpecificAnimation("Anger_Loop");
        }
            
        yield return new WaitForSeconds(angerTimer);
        angerCount ++;
        if (anim != null)
            anim.SetTrigger("return");
        if (element.canBeRepair)
        {
            element.FixElement();
        }
           

        movementEnable = true;
        brokenElementDetected = false;
        // If the current action's point is within 3 units, the AI jumps straight to the
        // interaction step instead of walking.
        if (AmITooCloseToMyTarget())
        {
            DestinationReached();
        }
    }

}
