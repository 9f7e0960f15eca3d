/*
 * Sets the animator's "value" integer to 0, 1 or 2 on each state entry.
 */
using UnityEngine;

public class RandomAnim : StateMachineBehaviour {
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger("value",Random.Range(0,3));
	}
}
