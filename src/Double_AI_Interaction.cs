/*
 * Pairs two AIs on one interaction: each AI resolves its own sub-element, and neither may start
 * until both have reached their points.
 */
using UnityEngine;

public class Double_AI_Interaction : AI_InteractionElement
{
    [System.Serializable]
    public class AI_Support
    {
        public Basic_AI ai;
        public AI_InteractionElement element;
        public bool reach;
    }

    [Space(50)]
    [Header("IGNORE UPSTAIRS")]
    public AI_Support firstElement;

    public AI_Support secondElement;

    private int reachCount;

    /// <summary>
    /// Any AI other than the two configured ones gets this element itself.
    /// </summary>
    public override AI_InteractionElement GetInteractionData(Basic_AI ai)
    {
        if (ai == firstElement.ai)
        {
            return firstElement.element;
        }
        else if (ai == secondElement.ai)
        {
            return secondElement.element;
        }
        return this;
    }

    public override void AIReachPosition(Basic_AI ai)
    {
        Debug.Log(ai);
        if (ai == firstElement.ai)
        {
            firstElement.reach = true;
        }
        else if (ai == secondElement.ai)
        {
            secondElement.reach = true;
        }
    }

    public override bool CanIStartAction()
    {
        // While only the first AI has arrived, this zeros the timer of whatever other element the
        // second AI is performing.
        if (firstElement.reach && !secondElement.reach && secondElement.ai.currentElement != null && secondElement.ai.currentElement != this)
        {
            secondElement.ai.currentElement.timer = 0;
        }

        if (firstElement.reach && secondElement.reach)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each AI calls this once it finishes, so the arrival flags are cleared only after the second
    /// call.
    /// </summary>
    public override void ResetCount()
    {
        reachCount++;

        if (reachCount >= 2)
        {
            firstElement.reach = false;
            secondElement.reach = false;
            reachCount = 0;
        }
    }

}
