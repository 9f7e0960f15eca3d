/*
 * Two-button confirmation popup. A click plays the UI click sound when a sound manager exists,
 * passes the answer and userState to OnClickedHandler, then hides. SwitchButtons swaps the two
 * buttons between the positions recorded at Awake.
 */
using UnityEngine;

public class PopUpYesNo : PopUpInfo
{
	public delegate void ClickedHandler(bool isYes, object userState = null);
	public event ClickedHandler OnClickedHandler;

	public Transform yesButton;
	public Transform noButton;

	private Vector3 leftPosition;
	private Vector3 rightPosition;

	// Use this for initialization
	void Awake()
	{
		// Records the starting layout: the no button starts on the left and the yes button on the
		// right. SwitchButtons reuses these two positions.
		leftPosition = noButton.localPosition;
		rightPosition = yesButton.localPosition;
	}

	public void OnClicked(bool isYes)
	{
		if (SoundManager.instance != null)
		{
			SoundManager.instance.Play(SoundManager.UISounds.Click, SoundManager.AudioGroup.UI);
		}

		// Handlers run before Hide is called.
		if (OnClickedHandler != null) OnClickedHandler(isYes, userState);
		Hide();
	}

	public void SwitchButtons(bool yesRight)
	{
		if (yesRight)
		{
			yesButton.localPosition = rightPosition;
			noButton.localPosition = leftPosition;
		}
		else
		{
			yesButton.localPosition = leftPosition;
			noButton.localPosition = rightPosition;
		}
	}
}
