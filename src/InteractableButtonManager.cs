// Missing game type, written from its callers: makes a button and the buttons inside it (in)active together, greying their graphics.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InteractableButtonManager : MonoBehaviour
{
	public Color disabledColor = Color.gray;

	// Each graphic's own colour, taken the first time it is greyed or not.
	private readonly Dictionary<Graphic, Color> _colors = new Dictionary<Graphic, Color>();

	public void SetInteractable(bool interactable)
	{
		foreach (Button button in GetComponentsInChildren<Button>(true))
			button.interactable = interactable;

		foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
		{
			if (!_colors.ContainsKey(graphic))
				_colors[graphic] = graphic.color;
			graphic.color = interactable ? _colors[graphic] : disabledColor;
		}
	}
}
