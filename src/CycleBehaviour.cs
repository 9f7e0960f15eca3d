/*
 * Makes an animator state replay a set number of times: each entry counts one cycle, and each exit
 * either replays the state or, after the last cycle, clears the "Chain" bool and resets both
 * counters. The total comes from SetState for a matching animationType, or else from Fighterz on
 * the first entry.
 */
using UnityEngine;

public class CycleBehaviour : StateMachineBehaviour
{
    public SpiritAnimation.Animations animationType;
    public Player player;
    private GameObject playerGo;
    private int _currentCycle;
    private int _totalCycle;

    private float _speed = 1;

    public delegate System.Collections.IEnumerator StateExitHandler(Player player, SpiritAnimation.Animations animationType);

    void Start()
    {
    }

    public void SetState(Animator animator, SpiritAnimation.Animations animation, int cycle, float speed)
    {
        if (animationType == animation)
        {
            _totalCycle = cycle;
            _currentCycle = 0;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Zero means no count is set yet. With cycleCount 3, entries count 1, 2 and 3; the state
        // replays after the first two and stops after the third.
        if (_totalCycle == 0)
        {
            _totalCycle = animator.gameObject.GetComponent<Fighterz>().cycleCount;
            _currentCycle = 0;
        }

        _currentCycle++;
        animator.speed = _speed;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Fighterz fighter = animator.GetComponent<Fighterz>();

        // No replay happens when the current animation flags this step as infinite, or when
        // _iterator lies past the flag list.
        if (fighter._iterator < fighter.currentAnimation.infiniteLoop.Count)
        {
            if (!fighter.currentAnimation.infiniteLoop[fighter._iterator])
            {
                if (_currentCycle < _totalCycle)
                {
                    animator.Play(stateInfo.fullPathHash);
                }
                else
                {
                    animator.SetBool("Chain", false);
                    _totalCycle = 0;
                    _currentCycle = 0;
                }
            }
        }
    }
}
