// Missing game type, written from its callers: makes a button and the buttons inside it (in)active together, greying their graphics.
using UnityEngine;
using UnityEngine.UI;

public class InteractableButtonManager : MonoBehaviour
{
	public Color disabledColor = Color.gray;

	public void SetInteractable(bool interactable)
	{
		foreach (Button button in GetComponentsInChildren<Button>(true))
			button.interactable = interactable;

		foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
			graphic.color = interactable ? Color.white : disabledColor;
	}
}
