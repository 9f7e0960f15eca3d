// Missing game type, written from its callers: presses the button it sits on when a key is pressed (the Android back key = Escape).
using UnityEngine;
using UnityEngine.UI;

public abstract class ButtonKeyTrigger : MonoBehaviour
{
	public KeyCode key = KeyCode.Escape;

	void Update()
	{
		if (!Input.GetKeyDown(key) || !AdditionalCheckMethod()) return;

		Button button = GetComponent<Button>();
		if (button != null && button.interactable && button.gameObject.activeInHierarchy)
			button.onClick.Invoke();
	}

	protected virtual bool AdditionalCheckMethod()
	{
		return true;
	}
}
