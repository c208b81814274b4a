/*
 * Retargets the true and false branches of an IfElse_AI_Interaction by swapping each aiLogic
 * entry's old interaction for its new one.
 */
using UnityEngine;

public class IfElse_InteractionChanger : InventoryAction
{
    public IfElse_AI_Interaction changeIfElse;
    public override void ChangeAIElementLogic()
    {
        if (changeIfElse != null && aiLogic.Length > 0)
        {
            for (int a = 0; a < aiLogic.Length; a++)
            {
                // The scan ends at the first empty entry; later entries are not applied.
                if (aiLogic[a] == null)
                {
                    break;
                }
                if (changeIfElse != null && aiLogic[a].newInteraction != null && aiLogic[a].oldInteraction != null)
                {
                    // If this entry's AI is mid-action on either branch, the whole scan stops and
                    // the remaining entries are skipped.
                    if (aiLogic[a].ai.currentElement != null && aiLogic[a].ai.currentElement.actionInProgress == true && (aiLogic[a].ai.currentElement == changeIfElse.do_True || aiLogic[a].ai.currentElement == changeIfElse.do_False))
                    {
                        break;
                    }
                    else
                    {
                        // Only one branch per entry changes, checking true first. For example,
                        // do_True A with entry A→B becomes B, even if do_False is also A.
                        if (changeIfElse.do_True == aiLogic[a].oldInteraction)
                        {
                            changeIfElse.do_True = aiLogic[a].newInteraction;
                        }
                        else if (changeIfElse.do_False == aiLogic[a].oldInteraction)
                        {
                            changeIfElse.do_False = aiLogic[a].newInteraction;
                        }
                    }
                }
            }
        }
    }
}
