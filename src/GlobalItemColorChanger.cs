// Missing game type, written from its callers: tints every image of an item at once (grey for a locked jinrai).
using UnityEngine;
using UnityEngine.UI;

public class GlobalItemColorChanger : MonoBehaviour
{
	private Color _color = Color.white;

	public Color globalImageColor
	{
		get { return _color; }
		set
		{
			_color = value;
			foreach (Image image in GetComponentsInChildren<Image>(true))
				image.color = value;
		}
	}
}
