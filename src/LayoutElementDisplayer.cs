// Missing game type, written from its callers: shows a layout element (a list zone, a button) with its entries, unless a tutorial blocks it.
using UnityEngine;

public class LayoutElementDisplayer : MonoBehaviour
{
	public void Display()
	{
		if (TutorialManager.TutorialQuestion("BlockLayoutDisplayer"))
			return;

		gameObject.SetActive(true);
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(true);
	}
}
