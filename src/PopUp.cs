// Missing game type, written from its callers: base of every popup; a popup closes through its "Hide" animation, at whose end
// CanDestroy runs (an animation event in Unity), which calls the close callback and destroys it.
using System;
using UnityEngine;

public class PopUp : PopUpElement
{
	private Action _closeCallback;

	public void SetCloseCallBack(Action callback)
	{
		_closeCallback = callback;
	}

	public void Hide()
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
			animator.SetTrigger("Hide");
		else
			CanDestroy();
	}

	/// The end of the hide animation.
	public virtual void CanDestroy()
	{
		OnClosed();
	}

	protected void OnClosed()
	{
		Action callback = _closeCallback;
		_closeCallback = null;
		Destroy(gameObject);

		if (callback != null)
			callback();
	}
}
