/*
 * Animator state behaviour whose OnStateEnter override has an empty body, so entering the state
 * runs no code.
 */
using UnityEngine;

public class BehaviourPlayersAppear : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    { 
    }
}
