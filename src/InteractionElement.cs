/*
 * Base class for objects the player can use inside a trigger zone, sharing one interaction slot
 * held by PlayerInteraction. While the player stays in the trigger, the first element to find the
 * slot empty claims it; on later frames it shows the prompt windows above itself. Leaving the
 * trigger closes those windows and frees the slot, but only for the element that holds it.
 * Subclasses override ActivateElement and EmergencyDeactivateElement, and can apply the aiLogic
 * entries in two ways.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class InteractionElement : MonoBehaviour
{
    [Header("Change AI Action")]
    public ChangeAIInteractionLogic[] aiLogic;
    /// <summary>
    /// Set in Awake; RequireComponent ensures an AudioSource exists for subclasses to play through.
    /// </summary>
    protected AudioSource source;

    /// <summary>
    /// One entry per AI swap; each method below skips any entry with a null field.
    /// </summary>
    [System.Serializable]
    public class ChangeAIInteractionLogic
    {
        public EnemyNPC_AI ai;
        public AI_InteractionElement oldInteraction;
        public AI_InteractionElement newInteraction;
    }

    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public virtual void ActivateElement()
    {

    }

    public virtual void EmergencyDeactivateElement()
    {

    }

    public virtual void OpenUI()
    {
        if(UIController.instance != null)
        {
            // The progress window sits one unit above the press prompt, at +2 and +3 over this
            // object's pivot.
            UIController.instance.pressAction.SetWindowPosition(new Vector3(transform.position.x, transform.position.y + 2, transform.position.z));
            UIController.instance.progressAction.SetWindowPosition(new Vector3(transform.position.x, transform.position.y + 3, transform.position.z));
            UIController.instance.pressAction.OpenWindow();
        }
    }

    public virtual void OnTriggerStay(Collider other)
    {
        // Claims the slot only when the player can move, isn't blocked from all actions and isn't
        // in full stealth.
        if(other.tag == "Player" && PlayerMovement.instance.CanMove() && !(Player.instance.stopAllActions) && !(PlayerMovement.instance.IsInFullStealth()))
        {
            // The first frame inside the trigger only claims the slot; the prompt opens from the
            // next frame on.
            if(PlayerInteraction.instance.GetInteractionElement() == null)
            {
                PlayerInteraction.instance.SetInteractionElement(this);
            }
            else if(PlayerInteraction.instance.GetInteractionElement() == this)
            {
                OpenUI();
            }
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        // Checking ownership keeps one element's exit from closing another element's windows or
        // freeing its slot.
        if (other.tag == "Player" && PlayerInteraction.instance.GetInteractionElement() == this)
        {
            if (UIController.instance != null)
            {
                UIController.instance.pressAction.CloseWindow();
                UIController.instance.componentRequired.CloseWindow();
            }
            PlayerInteraction.instance.SetInteractionElement(null);
        }
    }

    /// <summary>
    /// The AI itself swaps oldInteraction for newInteraction.
    /// </summary>
    public virtual void ChangeAIElementLogic()
    {
        if(aiLogic.Length > 0)
        {
            for(int i = 0; i < aiLogic.Length; i ++)
            {
                if(aiLogic[i].ai != null && aiLogic[i].newInteraction != null && aiLogic[i].oldInteraction != null)
                {
                    aiLogic[i].ai.ChangeActionToAnotherOne(aiLogic[i].oldInteraction, aiLogic[i].newInteraction);
                }
            }
        }
    }

    public virtual void ChangeLogicByList()
    {
        if (aiLogic.Length > 0)
        {
            for (int i = 0; i < aiLogic.Length; i++)
            {
                if (aiLogic[i].ai != null && aiLogic[i].newInteraction != null && aiLogic[i].oldInteraction != null)
                {
                    // Unlike ChangeAIElementLogic, the old interaction element is told to change
                    // its logic; the ai field is only checked for null.
                    aiLogic[i].oldInteraction.ChangeLogic(aiLogic[i].newInteraction);
                }
            }
        }
    }
}
