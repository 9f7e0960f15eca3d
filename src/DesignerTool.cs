// Missing game type, written from its callers: the creator's in-game data editor; holds the field editors of the item whose button was clicked last.
using UnityEngine;
using UnityEngine.UI;

public class DesignerTool : MonoBehaviour
{
	public RectTransform holderDesigner;

	[System.NonSerialized]
	public DesignerButton currentButton;

	public Color selectedColor = new Color(1f, 0.92f, 0.016f);

	public void ChangeDesignButton(DesignerButton button)
	{
		if (currentButton != null && currentButton.text != null)
			currentButton.text.color = Color.white;

		currentButton = button;

		if (currentButton != null && currentButton.text != null)
			currentButton.text.color = selectedColor;
	}
}
