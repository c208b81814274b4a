/*
 * Drives one timed NPC interaction. Each call to DoInteractionAction subtracts Time.deltaTime from
 * timer, so the timing is in seconds only if it is called once per frame. While time remains it
 * shows and hides scene objects and runs the timed entries. When time runs out it reverses those
 * changes, applies the permanent end-of-action changes, resets the timer and may hand the NPC a
 * new set of actions. ChangeLogic can replace the element's setup with another element's, and the
 * virtual members give subclasses hooks to override.
 */
using UnityEngine;

public class AI_InteractionElement : MonoBehaviour {
    [HideInInspector]
    public Room room;

    [Header("AI Controller")]
    public string animationName;
    public Transform closestPoint;
    public float yRotation;
    public bool completeAtLeastOnce;
    public bool canSeeCatOnAction = true;
    /// <summary>
    /// Length of the action in seconds, and the value timer is reset to at start, on completion and
    /// in ChangeLogic.
    /// </summary>
    public float actionTimer;    
    public bool actionInProgress;
    /// <summary>
    /// Remaining time of the current run. Another element can overwrite it through its
    /// stopAnotherAction field.
    /// </summary>
    public float timer;
    public SetBoolAnim setBool;
    public bool actionTimeChangeEnable = true;

    [Header("Action Info")]
    public Action action;
    /// <summary>
    /// On the first unfinished call this element's timer is set to stopActionTimer and the
    /// reference is then cleared, so it happens once unless ChangeLogic assigns it again.
    /// </summary>
    public AI_InteractionElement stopAnotherAction;
    public float stopActionTimer;

    [Header("Activate Objects Immidialdy")]
    public GameObject[] immidiadeStart;

    [Header("Activate Objects In Action Delay")]
    public GameObject[] objects;
    public GameObject[] deactivates;

    [Header("Activate Objects After Some time of Action")]
    public ObjectTimeAction[] activatesTimer;

    [Header("Deactivate Objects After Some time of Action")]
    public ObjectTimeDeactivation[] deactivatesTimer;

    [Header("Set Interaction Action As New In the end")]
    public AI_InteractionElement old;
    public AI_InteractionElement neww;
    public GameObject[] activateInTheEndPermanently;
    public GameObject[] deactivateInTheEndPermanently;

    [Header("Full Change Of NPC Behaviour")]
    public EnemyNPC_AI ai;
    public AI_InteractionElement[] newLogic;

    void Start () {
        room = GetComponentInParent<Room>();
        timer = actionTimer;        
        // The AudioSource may be missing, and Action.Activate tolerates a null source.
        action.source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Returns true only on the call that finishes the action, otherwise false. With actionTimer 3
    /// and a frame time of 0.02, the 150th call returns true. Because time is subtracted before the
    /// check, an actionTimer of 0 or less finishes on the first call without ever showing the
    /// objects.
    /// </summary>
    public bool DoInteractionAction()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            actionInProgress = false;
            // Undoes the per-run toggles from the unfinished branch: objects go off and
            // deactivates come back on.
            ActivateObjects(false);
            DectivateObjects(true);            
            // Resets the timer so the same element can be run again from the start.
            timer = actionTimer;
            for (int i = 0; i < activateInTheEndPermanently.Length; i++)
            {
                if (!activateInTheEndPermanently[i].activeInHierarchy)
                {
                    activateInTheEndPermanently[i].SetActive(true);
                }
            }
            for (int i = 0; i < deactivateInTheEndPermanently.Length; i++)
            {
                    deactivateInTheEndPermanently[i].SetActive(false);
            }
            ChangeAILogic();
            completeAtLeastOnce = true;
            return true;
        }
        // Timed entries advance only on unfinished calls. Their done flags are never cleared, so
        // each one fires once for the life of its entry.
        if (activatesTimer.Length != 0)
        {
            for (int i = 0; i < activatesTimer.Length; i++)
            {
                activatesTimer[i].Activate();
            }
        }

        if (deactivatesTimer.Length != 0)
        {
            for (int i = 0; i < deactivatesTimer.Length; i++)
            {
                deactivatesTimer[i].Activate();
            }
        }

        if (stopAnotherAction != null)
        {
            // For example, a stopActionTimer of 0 makes the other element finish on its next call,
            // because its timer drops below zero there.
            stopAnotherAction.timer = stopActionTimer;
            stopAnotherAction = null;
        }
        actionInProgress = true;
        ActivateImmidiades();
        ActivateObjects(true);
        DectivateObjects(false);
        return false;
    }

    /// <summary>
    /// Does nothing unless both old and neww are set.
    /// </summary>
    public void ChangeLG()
    {
        if (old != null && neww != null)
        {
            old.ChangeLogic(neww);
        }
    }

    public void ChangeAILogic()
    {
        if (ai != null && newLogic.Length != 0)
        {
            // Runs on completion, so the NPC receives the new action list only after this action
            // has finished.
            ai.SetNewActionArray(newLogic, true);
        }
    }    

    /// <summary>
    /// Arrays are copied by reference, so both elements share the same timed entries and their done
    /// state. The fields canSeeCatOnAction, stopActionTimer, ai, newLogic, old and neww are not
    /// copied.
    /// </summary>
    public void ChangeLogic(AI_InteractionElement newElement)
    {
        animationName = newElement.animationName;
        closestPoint = newElement.closestPoint;
        yRotation = newElement.yRotation;
        action = newElement.action;
        setBool = newElement.setBool;
        actionTimer = newElement.actionTimer;
        immidiadeStart = newElement.immidiadeStart;
        // Must come after actionTimer is copied, so the timer starts from the new duration.
        timer = actionTimer;
        objects = newElement.objects;
        activatesTimer = newElement.activatesTimer;
        deactivatesTimer = newElement.deactivatesTimer;
        deactivates = newElement.deactivates;
        activateInTheEndPermanently = newElement.activateInTheEndPermanently;
        deactivateInTheEndPermanently = newElement.deactivateInTheEndPermanently;
        stopAnotherAction = newElement.stopAnotherAction;
    }

    private void ActivateObjects(bool activate)
    {
        if (objects.Length != 0)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive(activate);
            }
        }
    }
    private void ActivateImmidiades()
    {
        if (immidiadeStart.Length != 0)
        {
            for (int i = 0; i < immidiadeStart.Length; i++)
            {
                immidiadeStart[i].SetActive(true);
            }
        }
    }

    private void DectivateObjects(bool activate)
    {
        if (deactivates.Length != 0)
        {
            for (int i = 0; i < deactivates.Length; i++)
            {
                deactivates[i].SetActive(activate);
            }
        }
    }

    /// <summary>
    /// By default returns this element and accepts any start. Subclasses can override these to
    /// choose data per AI or to block starting.
    /// </summary>
    public virtual AI_InteractionElement GetInteractionData(Basic_AI ai)
    {
        return this;
    }

    public virtual bool CanIStartAction()
    {
        return true;
    }

    public virtual void AIReachPosition(Basic_AI ai)
    {

    }

    public virtual void ResetCount()
    {

    }

    [System.Serializable]
    public class ObjectTimeAction
    {
        public GameObject obj;
        public float timer;
        [HideInInspector]
        float elapsed;
        bool done;
        public void Activate()
        {
            if (!done)
            {
                elapsed += Time.deltaTime;
                if (elapsed >= timer)
                {
                    obj.SetActive(true);
                    done = true;
                }
            }
        }
    }

    [System.Serializable]
    public class ObjectTimeDeactivation
    {
        public GameObject obj;
        public float timer;
        [HideInInspector]
        float elapsed;
        bool done;
        public void Activate()
        {
            if (!done)
            {
                elapsed += Time.deltaTime;
                if (elapsed >= timer)
                {
                    obj.SetActive(false);
                    done = true;
                }
            }
        }
    }

    [System.Serializable]
    public class Action
    {
        public bool hideBody;
        public AudioSource source;
        bool active;
        public void Activate(bool activate)
        {
            if (active != activate)
            {
                if (source != null)
                {
                    if (activate)
                    {
                        if (!source.isPlaying)
                            source.Play();
                    }
                    else
                    {
                        source.Stop();
                    }
                }
                active = activate;
            }
        }
    }
    [System.Serializable]
    public class SetBoolAnim
    {
        public string boolName;
        public bool active;
    }
}
