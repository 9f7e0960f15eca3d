/*
 * Raises the static OnIOEvent with actionName on state entry, exit or both, as chosen by the state
 * field; nothing is raised when there are no subscribers.
 */
using UnityEngine;

public class IOEventBehaviour : StateMachineBehaviour
{
    public StateBehaviour state;

    public string actionName;

    public delegate void IOEventHandler(StateBehaviour state, string actionName);
    public static event IOEventHandler OnIOEvent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Both passes this check and the one in OnStateExit, giving one call on entry and one on
        // exit.
        if (state == StateBehaviour.Enter || state == StateBehaviour.Both) 
        {
            if (OnIOEvent != null)
            {
                OnIOEvent(StateBehaviour.Enter, actionName);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (state == StateBehaviour.Exit || state == StateBehaviour.Both) 
        {
            if (OnIOEvent != null)
            {
                OnIOEvent(StateBehaviour.Exit, actionName);
            }
        }
    }
}
