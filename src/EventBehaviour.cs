/*
 * Forwards animator state entry and exit to the static OnStateBehaviourHandler, tagged with the
 * player read from the animator's "Player" integer and with this behaviour's animation and
 * stateType.
 */
using System;
using UnityEngine;

public class EventBehaviour : StateMachineBehaviour
{
    public Player player;
    public SpiritAnimation.Animations animation;
    public StateType stateType;

    public delegate void StateBehaviourHandler(Player player, SpiritAnimation.Animations animationType, StateBehaviour stateBehaviour, AnimatorStateInfo stateInfo, StateType stateType);
    public static event StateBehaviourHandler OnStateBehaviourHandler;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Zero means no player is assigned yet, so the report is deferred instead of being sent.
        int player = animator.GetInteger("Player");

        if (player == 0)
        {
            // A StateMachineBehaviour cannot run coroutines itself, so the wait runs on the
            // Fighterz component of the animator's object.
            animator.GetComponent<Fighterz>().StartCoroutine(CheckAgain(animator, stateInfo, StateBehaviour.Enter));
        }
        else
        {
            // The integer picks an enum member by name: 2 parses as Player.Player2, so every value
            // used needs a matching member.
            OnStateBehaviourHandler.Invoke((Player)Enum.Parse(typeof(Player), "Player" + player),  animation,  StateBehaviour.Enter, stateInfo, stateType);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int player = animator.GetInteger("Player");

        if (player == 0)
        {
            animator.GetComponent<Fighterz>().StartCoroutine(CheckAgain(animator, stateInfo, StateBehaviour.Exit));
        }
        else
        {
            OnStateBehaviourHandler.Invoke((Player)Enum.Parse(typeof(Player), "Player" + player), animation, StateBehaviour.Exit, stateInfo, stateType);
        }
    }

    System.Collections.IEnumerator CheckAgain(Animator animator, AnimatorStateInfo stateInfo, StateBehaviour state)
    {
        // Polls every 0.12 seconds until a player is set, then reports using the state captured
        // when the wait began.
        while (animator.GetInteger("Player") == 0)
        {
			yield return new WaitForSeconds(0.12f);
        }
        OnStateBehaviourHandler.Invoke((Player)Enum.Parse(typeof(Player), "Player" + animator.GetInteger("Player")), animation, state, stateInfo, stateType);
    }
}
