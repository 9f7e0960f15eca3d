/*
 * Turns one swipe into Attack or Defend each time OnCanSwipe re-arms the _canSwipe flag.
 */
using UnityEngine;

public class ReactButtons : MonoBehaviour
{
	private Animator _animator;
	/// <summary>
	/// Starts false, so swipes are ignored until OnCanSwipe runs; its SymbolFight argument is not
	/// read.
	/// </summary>
	private bool _canSwipe;

	private void Start()
	{
    }

	public void Attack()
	{
	}

	public void Defend()
	{
	}

	private void OnSwipe(SwipeGesture gesture)
	{
		if (!_canSwipe)
		{
			return;
		}
		// Right and both right diagonals attack. The left branch takes Left, UpperLeftDiagonal and
		// the direction whose value is 128.
		if (gesture.Direction == FingerGestures.SwipeDirection.Right || gesture.Direction == FingerGestures.SwipeDirection.UpperRightDiagonal || gesture.Direction == FingerGestures.SwipeDirection.LowerRightDiagonal)
		{
			Attack();
			// Acting disarms the flag, while swipes in other directions leave it set.
			_canSwipe = false;
		}
		else if (gesture.Direction == FingerGestures.SwipeDirection.Left || gesture.Direction == FingerGestures.SwipeDirection.UpperLeftDiagonal || (int)gesture.Direction == 128)
		{
			Defend();
			_canSwipe = false;
		}
	}

	private void OnCanSwipe(SymbolFight symbolFight)
	{
		_canSwipe = true;
	}
}
