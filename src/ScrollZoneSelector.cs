// Missing game type, written from its callers: scrolls the list that holds this item so that the item's entry comes into view.
using UnityEngine;
using UnityEngine.UI;

public class ScrollZoneSelector : MonoBehaviour
{
	public RectTransform scrollZone;

	public void SelectZone()
	{
		if (scrollZone == null) return;
		ScrollRect scroll = scrollZone.GetComponentInParent<ScrollRect>();
		if (scroll == null) return;

		// The zone's entry that holds this item.
		Transform entry = transform;
		while (entry.parent != null && entry.parent != scrollZone)
			entry = entry.parent;

		int count = scrollZone.childCount;
		float ratio = count > 1 ? (float)entry.GetSiblingIndex() / (count - 1) : 0f;
		scroll.verticalNormalizedPosition = 1f - ratio;
	}
}
