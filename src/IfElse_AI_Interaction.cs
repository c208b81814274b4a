/*
 * Resolves to do_True while requiredInAction is in progress and to do_False otherwise; while the
 * AI is performing no_change, that element is kept.
 */
using UnityEngine;


public class IfElse_AI_Interaction : AI_InteractionElement
{
    public AI_InteractionElement requiredInAction;
    public AI_InteractionElement do_True;
    public AI_InteractionElement do_False;
    public AI_InteractionElement no_change;


    public override AI_InteractionElement GetInteractionData(Basic_AI ai)
    {
        if (no_change != null && ai.currentElement == no_change)
        {
            return ai.currentElement;
        }
        if (requiredInAction.actionInProgress)
        {
            // Copies the required element's timer, so both actions run on the same time.
            if (do_True.actionTimeChangeEnable)
            {
                do_True.timer = requiredInAction.timer;
            }
            return do_True;
        }
        else
        {
            return do_False;
        }
    }
}
