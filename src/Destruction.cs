/*
 * Lets the player break an object by running an interaction on it for delay seconds, then applies
 * the consequences. Entering the trigger makes it the player's interaction element and shows a
 * prompt, and ActivateElement starts the action. Update then adds frame time and fills the
 * progress slider until delay is reached. At that point it marks the object broken, swaps the
 * clear visual for the broken one, switches AI logic and activates inventory elements. Enemies
 * entering while it is broken are notified, FixElement restores the clear state, and leaving the
 * trigger cancels progress.
 */
using UnityEngine;

public class Destruction : InteractionElement
{
    /// <summary>
    /// Chooses ChangeLogicByList over ChangeAIElementLogic wherever logic is switched.
    /// </summary>
    public bool turnLogicByList;
    /// <summary>
    /// When true, the logic switch happens in FixElement instead of at the moment of breaking.
    /// </summary>
    public bool turnLogicWhenRepair;
    public bool canBeRepair = true;
    public bool turnOffAfterAction;
    public GameObject clearElement, brokenElement;
    public bool initializeAsBroken;
    public float delay;
    public float AI_yRotation = 180;
    public InventoryElement addToInventory;
    public InventoryElement[] addToInventoryMultiple;
    bool inAction;
    float currentDelay;
    public bool broken;
    /// <summary>
    /// Stays true after repair, so the player can break each object only once; broken tracks the
    /// current state.
    /// </summary>
    bool wasBrokenOnce;
    public bool alreadyDetected;
    [Header("AI")]
    public Transform angerPoint;
    /// <summary>
    /// Ensures the breaking sound is started only the first time Update sees the object broken.
    /// </summary>
    bool audioBool;
    void Start()
    {
        // Starting broken counts as already broken once, so the player can never interact with it.
        if (initializeAsBroken)
        {
            wasBrokenOnce = true;
            broken = true;
        }
        clearElement.SetActive(!initializeAsBroken);
        brokenElement.SetActive(initializeAsBroken);
    }
    void Update()
    {
        if(broken && audioBool ==false)
        {
            // Does not restart a clip that is already playing, and does nothing without a clip.
            if(source.isPlaying == false && source.clip != null)
            {
                source.Play();
            }
            audioBool = true;
        }
        if (inAction)
        {
            if (broken == false && wasBrokenOnce == false)
            {
                // Progress grows by frame time. For example, delay 2 at 60 frames per second
                // completes after about 120 frames.
                if (currentDelay < delay)
                {
                    if(UIController.instance != null) UIController.instance.progressAction.SetSliderFiller(currentDelay, delay);
                    currentDelay += Time.deltaTime;
                }
                else
                {
                    // On completion the player leaves the destruction system, and the slider is
                    // reset to empty before its window closes.
                    PlayerInteraction.instance.ActivateDestructionSystem(false, null);
                    wasBrokenOnce = true;
                    broken = true;
                    if (UIController.instance != null)
                    {
                        UIController.instance.progressAction.SetSliderFiller(0, 100);
                        UIController.instance.progressAction.CloseWindow();
                    }
                    // Logic switches now unless turnLogicWhenRepair defers it to FixElement.
                    if (turnLogicWhenRepair == false)
                    {
                        if (turnLogicByList == false) ChangeAIElementLogic();
                        else ChangeLogicByList();
                    }
                    PlayerInteraction.instance.SetInteractionElement(null);
                    clearElement.SetActive(false);
                    brokenElement.SetActive(true);
                    if (addToInventory != null)
                    {
                        addToInventory.ActivateElement();
                    }
                    if (addToInventoryMultiple.Length > 0)
                    {
                        for (int i = 0; i < addToInventoryMultiple.Length; i++)
                        {
                            addToInventoryMultiple[i].ActivateElement();
                        }
                    }
                    // Deactivating the object stops further Update and trigger calls for it.
                    if(turnOffAfterAction) gameObject.SetActive(false);
                }
            }
            else inAction = false;
        }
    }
    public bool IsBroken()
    {
        return wasBrokenOnce;
    }
    public override void ActivateElement()
    {
        // Ignored once broken or while an action runs, so repeated presses don't restart progress.
        if (broken == false && inAction == false)
        {
            PlayerInteraction.instance.ActivateDestructionSystem(true, transform);
            if (UIController.instance != null)
            {
                UIController.instance.componentRequired.CloseWindow();
                UIController.instance.pressAction.CloseWindow();
                UIController.instance.progressAction.OpenWindow();
                // The progress bar sits 3 units above the object, one unit above the press prompt
                // placed in OnTriggerEnter.
                UIController.instance.progressAction.SetWindowPosition(new Vector3(transform.position.x, transform.position.y + 3, transform.position.z));
            }
            inAction = true;
        }
    }
    public void FixElement()
    {
        if(turnLogicWhenRepair)
        {
            if (turnLogicByList == false) ChangeAIElementLogic();
            else ChangeLogicByList();
        }
        alreadyDetected = false;
        broken = false;
        clearElement.SetActive(true);
        brokenElement.SetActive(false);
    }
    public override void EmergencyDeactivateElement()
    {
        inAction = false;
        if (UIController.instance != null)
        {
            UIController.instance.progressAction.CloseWindow();
            UIController.instance.componentRequired.CloseWindow();
            // The press prompt returns only if the player is still on this element and it was
            // never broken, so a cancelled attempt can be retried.
            if (PlayerInteraction.instance.GetInteractionElement() == this && broken == false && wasBrokenOnce == false)
            {
                UIController.instance.pressAction.OpenWindow();
            }
        }
        PlayerInteraction.instance.ActivateDestructionSystem(false, null);
        // Progress is discarded; a retry starts from zero.
        currentDelay = 0;
        source.Stop();
    }
    public void OnTriggerEnter(Collider other)
    {
        // All trigger reactions are skipped while the player has stopAllActions set.
        if (Player.instance.stopAllActions == false)
        {
            if (other.tag == "Player")
            {
                if (broken == false && wasBrokenOnce == false)
                {
                    PlayerInteraction.instance.SetInteractionElement(this);
                    if (UIController.instance != null)
                    {
                        UIController.instance.componentRequired.CloseWindow();
                        UIController.instance.pressAction.SetWindowPosition(new Vector3(transform.position.x, transform.position.y + 2, transform.position.z));
                        UIController.instance.progressAction.SetWindowPosition(new Vector3(transform.position.x, transform.position.y + 3, transform.position.z));
                        UIController.instance.pressAction.OpenWindow();
                    }
                }
            }
            else if (other.tag == "Enemy")
            {
                if (broken == true)
                {
                    // Enemies learn of the damage only by entering while it is broken; an
                    // Enemy-tagged collider is expected to carry EnemyNPC_AI.
                    other.GetComponent<EnemyNPC_AI>().BrokenElementDetected(this);
                }
            }
        }
    }
    public override void OnTriggerStay(Collider other)
    {
        if (Player.instance.stopAllActions == false)
        {
            // Reopens the prompt each physics step while this is the player's idle element,
            // whichever collider is staying.
            if (PlayerInteraction.instance.GetInteractionElement() == this)
            {
                if (inAction == false && wasBrokenOnce == false && broken == false)
                {
                    if (UIController.instance != null)
                    {
                        UIController.instance.pressAction.OpenWindow();
                    }
                }
            }
        }
    }
    public override void OnTriggerExit(Collider other)
    {
        if (Player.instance.stopAllActions == false)
        {
            if (other.tag == "Player" && wasBrokenOnce == false)
            {
                // Clears the interaction element only when it is this one or none, so leaving does
                // not drop another object the player has moved to.
                if (PlayerInteraction.instance.GetInteractionElement() == this || PlayerInteraction.instance.GetInteractionElement() == null)
                {
                    if (UIController.instance != null)
                    {
                        UIController.instance.pressAction.CloseWindow();
                        UIController.instance.componentRequired.CloseWindow();
                    }
                    PlayerInteraction.instance.SetInteractionElement(null);
                }
                // Any break in progress is cancelled whenever the player leaves before the object
                // was ever broken.
                EmergencyDeactivateElement();
            }
        }
    }
}
